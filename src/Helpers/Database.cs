using System.Collections.Generic;
using System.IO;
using SQLite;
using Xamarin.Essentials;

namespace ElvaRa.Helpers
{
    /// <summary>
    /// One SQLite file per name in the app's data folder, e.g. "RALVEVAN" or "Prescription".
    /// </summary>
    public class Database
    {
        readonly SQLiteConnection connection;

        public Database(string name)
        {
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            connection = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, name + ".db3"));
        }

        public void CreateTable<T>() where T : new()
        {
            connection.CreateTable<T>();
        }

        public void DeleteAll<T>() where T : new()
        {
            connection.DeleteAll<T>();
        }

        /// <summary>
        /// Inserts an item whose Id is 0 and updates any other.
        /// </summary>
        public void SaveItem<T>(T item) where T : BaseItem
        {
            if (item.Id == 0)
                connection.Insert(item);
            else
                connection.Update(item);
        }

        public List<T> Query<T>(string query) where T : new()
        {
            return connection.Query<T>(query);
        }

        public List<T> GetItems<T>() where T : new()
        {
            return connection.Table<T>().ToList();
        }
    }
}
