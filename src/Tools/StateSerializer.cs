/*
 * Saves and loads objects in files named fileName plus ".sav" under
 * Application.persistentDataPath, using BinaryFormatter. Loading returns an untyped object, or
 * null when no file exists, so callers cast the result. The object saved has to be of a
 * serializable type, or Serialize throws.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace Assets.Scripts.Tools
{
    //saving and loading values with binary serialization
    public static class StateSerializer
    {
        public static void SaveData(object data, string fileName)
        {
            var filePath = Application.persistentDataPath + "/" + fileName + ".sav";

            BinaryFormatter binaryFormatter = new BinaryFormatter();

            // An existing file is deleted first, so each save replaces the file.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            FileStream file = File.Create(filePath);

            binaryFormatter.Serialize(file, data);
            file.Close();
        }

        public static object LoadData(string fileName)
        {
            var filePath = Application.persistentDataPath + "/" + fileName + ".sav";

            if (File.Exists(filePath))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                using FileStream file = File.Open(filePath, FileMode.Open);
                var data = binaryFormatter.Deserialize(file);
                file.Close();

                return data;
            }

            return null;
        }

        public static void RemoveSavedData(string fileName)
        {
            string filePath = Application.persistentDataPath + "/" + fileName + ".sav";

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
                Debug.Log("Saved files removed.");
            }
        }
    }
}
