using MyUtilities;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace UserTracker
{
    /// <summary>
    /// One tracked player. Only the plain properties are written to JSON; the UI controls are
    /// rebuilt for each load.
    /// </summary>
    public class EntryObject
    {
        public string[] Names { get; set; }
        public string ProfileUrl { get; set; }
        public string Company { get; set; }
        public string Reason { get; set; }
        /// <summary>
        /// Cached id parsed from ProfileUrl; 0 means not yet parsed or no id in the link, and it is
        /// never serialised because it is private.
        /// </summary>
        private long UID { get; set; }
        public long GetUID()
        {
            if (UID == 0 && ProfileUrl != null)//always 0 at first construction
            {
                // The id is the base-62 text between "profile=" and "&profileCheck" in the profile
                // link, converted to base 10.
                Match match = Regex.Match(ProfileUrl, @"profile=(.*?)&profileCheck");
                if (match.Success)
                {
                    UID = StringUtils.Base62toBase10(match.Groups[1].Value);
                }
            }
            return UID;
        }

        [JsonIgnore]
        public CheckBox EntryCheckBoxRepresentation { get; set; }
        [JsonIgnore]
        public ComboBox ComboBoxWhoseChildrenAreNames { get; set; }
        [JsonIgnore]
        public TextBox ProfileURLTextBox { get; set; }
        [JsonIgnore]
        public TextBox CompanyTextBox { get; set; }
        [JsonIgnore]
        public TextBox UIDTextBox { get; set; }
        [JsonIgnore]
        public TextBox ReasonTextBox { get; set; }

        /// <summary>
        /// Returns true only when the company changed. The box keeps a history, e.g. "MMO" then
        /// "EIC" shows "MMO-&gt;EIC", while Company holds only the latest value.
        /// </summary>
        public bool ModifyCompanyValue(string newCompanyValue)
        {
            if (Company == null || !Company.Equals(newCompanyValue))
            {
                Company = newCompanyValue;
                CompanyTextBox.Text += "->" + newCompanyValue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Equality and hashing use only the id, so a HashSet holds at most one entry per player
        /// whatever the names or note; an entry without an id equals only itself.
        /// </summary>
        public override int GetHashCode()
        {
            return GetUID().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is EntryObject))
                return false;
            EntryObject inTest = obj as EntryObject;
            return inTest.GetUID() == GetUID() && (GetUID() != 0 || inTest == this);
        }

        /// <summary>
        /// The newest name goes first, so Names[0] is always the most recent one and the one used
        /// for sorting.
        /// </summary>
        public void AddNewName(string newName)
        {
            List<string> newNames = new List<string>();
            newNames.Add(newName);
            foreach (string name in Names)
            {
                newNames.Add(name);
            }
            Names = newNames.ToArray();
        }

        public static string GetCompanyValueWhenError()
        {
            return "BANNED";
        }
    }
}
