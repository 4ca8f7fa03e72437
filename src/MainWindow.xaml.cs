/*
 * Main window of a tracker that keeps, per server, a set of player entries with names, profile
 * link, company, id and a free-text reason. Choosing a server sets ServerCode, loads that server's
 * JSON file and rebuilds one row per entry through TableRecordBuilder, which hands back controls
 * that AddNewUserEntry stores on each entry. Adding looks up a username through a form POST to get
 * a profile link, then scrapes that page for company and nickname; refreshing repeats the scrape
 * for checked rows. Network calls block the UI thread, edits stay in memory until Save writes the
 * set back, and most actions refuse to run before a server is chosen.
 */
using HtmlAgilityPack;
using MyUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace UserTracker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Window title as set in XAML, kept so each server change replaces the suffix instead of
        /// stacking another one.
        /// </summary>
        private readonly string TitleBase;

        /// <summary>
        /// Null until a server is picked; it serves both as the subdomain for lookups and as the
        /// data file name.
        /// </summary>
        private string ServerCode = null;

        /// <summary>
        /// Column the rows are currently ordered by; NONE means the order after a load.
        /// </summary>
        public enum SortState 
        {
            NAME,
            PROFILEURL,
            UID,
            COMPANY,
            REASON,
            NONE
        }

        /// <summary>
        /// Lets each sort button ignore a repeated click; only a load resets it.
        /// </summary>
        private SortState CurrentSortState = SortState.NONE;

        /// <summary>
        /// Built from the XAML row at index 0 of AllUserRows, which is the pattern for every row.
        /// </summary>
        private readonly TableRecordBuilder TableRecordBuilder;

        /// <summary>
        /// Entries compare by parsed id, so adding a second entry with the same non-zero id fails.
        /// </summary>
        private HashSet<EntryObject> hashSetOfEntryObjects = new HashSet<EntryObject>();

        public MainWindow()
        {
            InitializeComponent();
            // The builder must take the template before ReloadEntries clears AllUserRows, which
            // removes the template row from view.
            this.TableRecordBuilder = new TableRecordBuilder(AllUserRows.Children[0] as CheckBox);
            TitleBase = Title;
            // With the still-empty set this only clears the panel.
            ReloadEntries(hashSetOfEntryObjects);
        }

        private void AddNewRow_Click(object sender, RoutedEventArgs e)
        {
            if (ServerCode == null)
            {
                NotifyServerCodeIsNull();
                return;
            }
            // Only trailing whitespace is removed; leading spaces are sent as typed.
            string newUsername = Username.Text.TrimEnd();
            string newReason = ReasonInput.Text;
            // First network step: the server maps the username to a profile link, or null on any
            // failure.
            string profileUrl = GetProfileLinkFromUsername(newUsername);
            if (profileUrl == null)
            {
                MessageBox.Show("Username doesn't exist!");
                return;
            }
            // Second step: the profile page itself is loaded to read the company.
            Pairs.UserNameCompanyPair usernameCompanyPair = GetUsernameAndCompanyAsPairByLoadingUrl(profileUrl);
            string newCompany = usernameCompanyPair.GetCompany();
            // Null covers both a page that did not load and a page where none of the known company
            // codes was found.
            if (newCompany == null)
            {
                MessageBox.Show("Failed to load a profile url, please retry...");
                return;
            }
            EntryObject newEntryObj = new EntryObject
            {
                Company = newCompany,
                Names = new string[] { newUsername },
                ProfileUrl = profileUrl,
                Reason = newReason
            };
            // Add returns false when an entry with the same non-zero id is already present; a link
            // without an id gives id 0, which equals only itself and so is always added.
            bool added = hashSetOfEntryObjects.Add(newEntryObj);
            if (added)
            {
                AddNewUserEntry(newEntryObj);
                // Checked and red-bordered so the new row stands out until the user clicks it.
                newEntryObj.EntryCheckBoxRepresentation.IsChecked = true;
                HighLightCheckBox(newEntryObj.EntryCheckBoxRepresentation);
                MessageBox.Show("Added.");
            }
            else
            {
                // Checks and highlights the existing row with that id instead of adding a second
                // one.
                LocateEntryByUIDStringThenHighlightAndCheckIt(newEntryObj.GetUID() + "");
                MessageBox.Show("UID already exists.");
            }
        }

        private void DeleteCheckedRows_Click(object sender, RoutedEventArgs e)
        {
            if (hashSetOfEntryObjects == null)
                return;
            if (ServerCode == null)
            {
                NotifyServerCodeIsNull();
                return;
            }
            // Each checked entry leaves the set and its row leaves the panel in the same
            // predicate, keeping both in step; the file changes only on Save.
            _ = hashSetOfEntryObjects.RemoveWhere((EntryObject entryObj) =>
              {
                  CheckBox entryCheckBox = entryObj.EntryCheckBoxRepresentation;
                  if (entryCheckBox.IsChecked.Value)
                  {
                      AllUserRows.Children.Remove(entryCheckBox);
                      return true;
                  }
                  return false;
              });
            MessageBox.Show("All checked entries deleted!");
        }

        private void RefreshCheckedRows_Click(object sender, RoutedEventArgs e)
        {
            if (hashSetOfEntryObjects == null)
                return;
            if (ServerCode == null)
            {
                NotifyServerCodeIsNull();
                return;
            }
            // Each checked entry's page is loaded again, one blocking request per entry.
            foreach (EntryObject entryObj in hashSetOfEntryObjects)
            {
                if (entryObj.EntryCheckBoxRepresentation.IsChecked.Value)
                {
                    string profileUrl = entryObj.ProfileUrl;
                    Pairs.UserNameCompanyPair usernameCompanyPair = GetUsernameAndCompanyAsPairByLoadingUrl(profileUrl);
                    string newCompany = usernameCompanyPair.GetCompany();
                    if (newCompany == null)
                    {
                        MessageBox.Show("Failed to load a profile url, please retry...");
                        // Returns at once, so entries handled earlier in the loop keep their
                        // updates and later ones are not refreshed.
                        return;
                    }
                    string loadedUsernameThroughLoadedPage = usernameCompanyPair.GetUsername();
                    bool nameAdded = false;
                    if (loadedUsernameThroughLoadedPage != null && !loadedUsernameThroughLoadedPage.Equals(""))
                    {
                        // A nickname not yet in Names is added: prepended to Names, but appended
                        // at the end of the combo box.
                        nameAdded = !entryObj.Names.Contains(loadedUsernameThroughLoadedPage);
                        if (nameAdded)
                        {
                            entryObj.AddNewName(loadedUsernameThroughLoadedPage);
                            AddNewUsernameToComboBox(loadedUsernameThroughLoadedPage, entryObj.ComboBoxWhoseChildrenAreNames);
                        }
                    }
                    // On a change the company text box keeps its old text and gets "->" plus the
                    // new value, so the row shows the history until it is rebuilt.
                    bool companyUpdated = entryObj.ModifyCompanyValue(newCompany);
                    // Example: same company and no new name leaves the row unchecked; a changed
                    // company keeps it checked and turns its border red, so only changed rows stay
                    // marked.
                    entryObj.EntryCheckBoxRepresentation.IsChecked = companyUpdated || nameAdded;
                    if (entryObj.EntryCheckBoxRepresentation.IsChecked.Value)
                        HighLightCheckBox(entryObj.EntryCheckBoxRepresentation);
                }
            }
            MessageBox.Show("Refreshed.");
        }

        private string GetProfileLinkFromUsername(string username)
        {
            // A new HttpClient per lookup; the blocking wait holds the UI thread until the
            // response arrives.
            HttpClient httpClient = new HttpClient();
            Dictionary<string, string> dictToSend = ProfilePHPRequestBody.GetRequestDict(username);
            string url = ProfilePHPRequestBody.GetPHPUrl(ServerCode);
            HttpResponseMessage httpResponseMessage;
            try
            {
                httpResponseMessage = 
                    httpClient.PostAsync(url, new FormUrlEncodedContent(dictToSend)).GetAwaiter().GetResult();
            }
            catch (HttpRequestException)
            {
                // Only HttpRequestException is caught; the caller then reports that the username
                // doesn't exist.
                return null;
            }
            string receivedJsonContent = httpResponseMessage.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            ProfilePHPResponse pHPResponse = JsonUtils.GenerateObjectFromJsonString<ProfilePHPResponse>(receivedJsonContent);
            // Null when the body does not parse into the response type, or that type reports
            // failure or no such user.
            if (pHPResponse == null || !pHPResponse.IsSuccessful() || !pHPResponse.UserExists())
            {
                return null;
            }
            return pHPResponse.GetUrlFormatted();
        }

        private Pairs.UserNameCompanyPair GetUsernameAndCompanyAsPairByLoadingUrl(string urlToLoad)
        {
            string parsedCompany = null;
            string parsedUsername = null;
            if (urlToLoad != null)
            {
                // Loaded synchronously; a null document leaves both values null.
                HtmlDocument loadedWebPage = 
                    HtmlAgilityUtils.loadWebPage(urlToLoad, null, 10000).GetAwaiter().GetResult();
                if (loadedWebPage != null)
                {
                    HtmlNodeCollection rows =
                        loadedWebPage.DocumentNode
                        .SelectNodes("//*[@class=\"profilePageFont playerTableBody\"]");
                    // No element whose class attribute is exactly that value means a banned
                    // profile, stored as the error company value.
                    if (rows == null)//banned
                    {
                        parsedCompany = EntryObject.GetCompanyValueWhenError();
                    }
                    else//not banned
                    {
                        // The first row whose trimmed text equals one of these three codes wins;
                        // if none matches, the company stays null and callers report a load
                        // failure.
                        string[] companies = {
                        "MMO", "EIC", "VRU"
                    };
                        foreach (HtmlNode row in rows)
                        {
                            string cellValue = row.InnerText.Trim();
                            if (companies.Contains(cellValue))
                            {
                                parsedCompany = cellValue;
                                break;
                            }
                        }
                    }
                    // The nickname is optional and stays null when the page has no element with
                    // that id.
                    HtmlNode usernameSearch = loadedWebPage.DocumentNode.SelectSingleNode("//*[@id=\"nickname\"]");
                    if (usernameSearch != null)
                        parsedUsername = loadedWebPage.DocumentNode.SelectSingleNode("//*[@id=\"nickname\"]").InnerText.Trim();
                }
            }
            // Callers read the company first and treat null as failure; the username may be null
            // even when the company is found.
            return new Pairs.UserNameCompanyPair(parsedUsername, parsedCompany);
        }

        private void SaveToJsonFile_Click(object sender, RoutedEventArgs e)
        {
            if (hashSetOfEntryObjects == null)
                return;
            if (ServerCode == null)
            {
                NotifyServerCodeIsNull();
                return;
            }
            // Writes the whole set to <ServerCode>.json in the Data folder, replacing its
            // contents.
            FileHandler.SaveToJsonFile(ServerCode, hashSetOfEntryObjects);
            MessageBox.Show("Saved to .../" + FileHandler.DirectoryName + "/" + ServerCode + ".json");
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Acts only for the header checkbox, copying its state to every entry's checkbox.
            if (sender == SelectAll)
            {
                SetAllCheckBoxEntries(SelectAll.IsChecked.Value);
            }
        }

        private void SetAllCheckBoxEntries(bool value)
        {
            foreach(EntryObject entryObj in hashSetOfEntryObjects)
            {
                entryObj.EntryCheckBoxRepresentation.IsChecked = value;
            }
        }

        private bool LocateEntryByUIDStringThenHighlightAndCheckIt(string uid)
        {
            bool found = false;
            foreach (EntryObject entryObj in hashSetOfEntryObjects)
            {
                CheckBox checkBox = entryObj.EntryCheckBoxRepresentation;
                // Each visited checkbox is set to whether its id text matches, so rows before the
                // match get unchecked; the loop stops at the first match and leaves later rows as
                // they were.
                checkBox.IsChecked = (entryObj.GetUID() + "").Equals(uid);
                if (checkBox.IsChecked.Value)
                {
                    found = true;
                    HighLightCheckBox(checkBox);
                    break;
                }
            }
            return found;
        }

        private void ServerList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender == null)//might be unnecessary
                return;
            if (sender == ServerList)
            {
                // The selected item's Content must be a string, since it becomes the subdomain and
                // the file name.
                ServerCode = (string)((ComboBoxItem)ServerList.SelectedItem).Content;
                Title = TitleBase + " | Server: " + ServerCode;
                ServerListLabel.Background = Brushes.LightGreen;
                // Loading replaces the set, so unsaved edits to the previous server's entries are
                // lost.
                LoadEntriesFromServerCodeAsFileName();
            }
        }

        private void LoadEntriesFromServerCodeAsFileName()
        {
            string fileName = ServerCode;
            // A missing file is created, so this yields a set, possibly empty.
            hashSetOfEntryObjects = FileHandler.LoadJsonFile(fileName);
            ReloadEntries(hashSetOfEntryObjects);
            MessageBox.Show("Loaded from /" + FileHandler.DirectoryName + "/" + ServerCode + ".json");
            // Reset so any sort button works again on the newly loaded order.
            CurrentSortState = SortState.NONE;
        }

        private void ReloadEntries(IEnumerable<EntryObject> entryObjects)
        {
            // Every row is rebuilt from entry data with new controls, so check marks, red borders
            // and the "->" company history shown earlier are dropped.
            AllUserRows.Children.Clear();
            foreach (EntryObject entryObj in entryObjects)
            {
                AddNewUserEntry(entryObj);
            }
        }

        private void AddNewUserEntry(EntryObject entryObject)
        {
            // Argument order fixes the column order: names, profile link, company, id as text (0
            // when the link has no id), reason; the index reads below rely on it.
            TableRecordBuilder.CheckBoxTuplesPair checkBoxTuplesPair =
                        TableRecordBuilder
                        .BuildRecord(entryObject.Names, entryObject.ProfileUrl, entryObject.Company,
                        (entryObject.GetUID() + ""), entryObject.Reason);
            CheckBox checkBox = checkBoxTuplesPair.GetCheckBox();
            if (checkBox == null) return;
            // The entry keeps references to its row's controls so handlers and refresh can find
            // and update them.
            entryObject.EntryCheckBoxRepresentation = checkBox;
            checkBox.Click += new RoutedEventHandler(UserEntryCheckBox_Click);
            UIElement[] tupleElements = checkBoxTuplesPair.GetTupleUIElements();
            ComboBox comboBox = tupleElements[0] as ComboBox;
            // Clicking the names list copies its selected name into the username box.
            comboBox.PreviewMouseDown += new MouseButtonEventHandler(Names_PreviewMouseDown);
            entryObject.ComboBoxWhoseChildrenAreNames = comboBox;
            TextBox profileUrlTxtBx = tupleElements[1] as TextBox;
            entryObject.ProfileURLTextBox = profileUrlTxtBx;
            TextBox companyTxtBx = tupleElements[2] as TextBox;
            entryObject.CompanyTextBox = companyTxtBx;
            TextBox uidTxtBx = tupleElements[3] as TextBox;
            entryObject.UIDTextBox = uidTxtBx;
            TextBox reasonTxtBx = tupleElements[4] as TextBox;
            // Reason edits are written back to the entry as typed; the other text boxes are never
            // read back.
            reasonTxtBx.PreviewKeyUp += new KeyEventHandler(Reason_PreviewKeyUp);
            entryObject.ReasonTextBox = reasonTxtBx;

            // Rows are appended in the order entries are passed in, which is how the sort buttons
            // take effect.
            AllUserRows.Children.Add(checkBox);
        }

        private void AddNewUsernameToComboBox(string username, ComboBox usernameComboBox)
        {
            ComboBoxItem childComboBoxItem = new ComboBoxItem();
            childComboBoxItem.Content = username;
            usernameComboBox.Items.Add(childComboBoxItem);
        }

        private void UserEntryCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender == null) return;
            if (sender is CheckBox)
            {
                CheckBox cb = sender as CheckBox;
                // Gray replaces the red highlight once the user toggles the row.
                cb.BorderBrush = Brushes.Gray;
            }
        }

        private void HighLightCheckBox(CheckBox checkBox)
        {
            checkBox.BorderBrush = Brushes.Red;
        }

        private void NotifyServerCodeIsNull()
        {
            MessageBox.Show("Please enter a 'Server'!");
        }

        private void Reason_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (sender == null) return;
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                // Linear search for the entry owning this text box; the new reason stays in memory
                // until Save.
                foreach(EntryObject entryObj in hashSetOfEntryObjects)
                {
                    if(entryObj.ReasonTextBox == tb)
                    {
                        entryObj.Reason = tb.Text;
                        break;
                    }
                }
            }
        }

        private void Names_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == null) return;
            if (sender is ComboBox)
            {
                ComboBox cb = sender as ComboBox;
                // Preview runs before the drop-down reacts, so this copies the name that was
                // selected before the click.
                ComboBoxItem selectedItem = (ComboBoxItem)cb.SelectedItem;
                if (selectedItem != null && Username != null)
                {
                    Username.Text = (string)selectedItem.Content;
                }
            }
        }

        private void CompanySortButton_Click(object sender, RoutedEventArgs e)
        {
            if (ServerCode == null ||
                CurrentSortState.Equals(SortState.COMPANY))
                return;
            // OrderBy is stable and the default string comparer puts null companies first; only
            // the panel is reordered, the set stays as it is.
            ReloadEntries(hashSetOfEntryObjects.OrderBy((EntryObject eObj) => eObj.Company));
            CurrentSortState = SortState.COMPANY;
            MessageBox.Show("Sorted by Company!");
        }

        private void UIDSortButton_Click(object sender, RoutedEventArgs e)
        {
            if (ServerCode == null ||
                CurrentSortState.Equals(SortState.UID))
                return;
            // Ids are compared as numbers, not as text.
            ReloadEntries(hashSetOfEntryObjects.OrderBy((EntryObject eObj) => eObj.GetUID()));
            CurrentSortState = SortState.UID;
            MessageBox.Show("Sorted by UID!");
        }

        private void ReasonSortButton_Click(object sender, RoutedEventArgs e)
        {
            if (ServerCode == null ||
                CurrentSortState.Equals(SortState.REASON))
                return;
            // Null reasons sort first, as for the company sort.
            ReloadEntries(hashSetOfEntryObjects.OrderBy((EntryObject eObj) => eObj.Reason));
            CurrentSortState = SortState.REASON;
            MessageBox.Show("Sorted by Reason!");
        }

        private void NamesSortButton_Click(object sender, RoutedEventArgs e)
        {
            if (ServerCode == null ||
                CurrentSortState.Equals(SortState.NAME))
                return;
            // Names[0] is the most recent name, since new names are prepended.
            ReloadEntries(hashSetOfEntryObjects.OrderBy((EntryObject eObj) => eObj.Names[0]));
            CurrentSortState = SortState.NAME;
            MessageBox.Show("Sorted by Name!");
        }

        private void ProfileUrlSortButton_Click(object sender, RoutedEventArgs e)
        {
            if (ServerCode == null ||
                CurrentSortState.Equals(SortState.PROFILEURL))
                return;
            // Ordered by the full link text, not by the id inside it.
            ReloadEntries(hashSetOfEntryObjects.OrderBy((EntryObject eObj) => eObj.ProfileUrl));
            CurrentSortState = SortState.PROFILEURL;
            MessageBox.Show("Sorted by Profile Url!");
        }
    }
}
