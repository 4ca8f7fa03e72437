/*
 * Persists each server's entry set as an indented JSON array in a Data folder under the current
 * working directory, with one file per server code. LoadJsonFile creates the folder and the file
 * when needed and seeds a new file with default content. It then parses the file into a HashSet
 * and writes that set straight back, so after every load the file on disk holds the set's form of
 * the data.
 */
using MyUtilities;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UserTracker
{
    class FileHandler
    {
        /// <summary>
        /// Also shown in the load and save messages of the main window.
        /// </summary>
        public static string DirectoryName = "Data";

        public static HashSet<EntryObject> LoadJsonFile(string jsonFileName)
        {
            IOUtils.ensureDirectoryExists(GetDirectoryPath());
            // Example: server code "ab" gives <current dir>/Data/ab.json.
            string pathToFile = GetPathToFile(jsonFileName + ".json");
            HashSet<EntryObject> entryObjectHashSet = new HashSet<EntryObject>();
            if (IOUtils.ensureFileExists(pathToFile))//creates when not exists
            {
                IOUtils.writeToFileString(pathToFile, GetDefaultJsonFileContent());
            }
            EntryObject[] entryObjectArray = JsonUtils.GenerateObjectFromJsonString<EntryObject[]>(
                IOUtils.LoadFileContentsAsString(pathToFile));
            if (entryObjectArray != null)
            {
                foreach (EntryObject entryObj in entryObjectArray)
                {
                    // Add uses the id-based equality of entries, so a later entry with an already
                    // seen id is dropped and the first is kept; entries whose link has no id are
                    // all kept.
                    entryObjectHashSet.Add(entryObj);
                }
            }
            // Writing back at once leaves the file holding only what survived de-duplication.
            SaveToJsonFile(jsonFileName, entryObjectHashSet);
            return entryObjectHashSet;
        }

        public static void SaveToJsonFile(string jsonFileName, HashSet<EntryObject> entryObjectHashSet)
        {
            // The array follows the set's enumeration order, not the on-screen sort.
            EntryObject[] arrayOfEntryObject = entryObjectHashSet.ToArray();
            IOUtils.ensureDirectoryExists(GetDirectoryPath());
            string pathToFile = GetPathToFile(jsonFileName + ".json");
            IOUtils.ensureFileExists(pathToFile);
            string generatedJsonString = JsonUtils.GenerateJsonStringFromObject(arrayOfEntryObject, true);
            IOUtils.writeToFileString(pathToFile, generatedJsonString);
        }

        private static string GetPathToFile(string fileNameWithExtension)
        {
            return GetDirectoryPath() + "/" + fileNameWithExtension;
        }

        private static string GetDirectoryPath()
        {
            return Directory.GetCurrentDirectory() + "/" + DirectoryName;
        }

        private static string GetDefaultJsonFileContent()
        {
            return JsonUtils.GenerateJsonStringFromObject(new EntryObject(), true);
        }
    }
}
