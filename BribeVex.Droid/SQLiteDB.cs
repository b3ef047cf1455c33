/*
 * Gives shared code, through the Xamarin.Forms dependency service, an async SQLite connection to
 * BribeVexDB.db3 in the personal folder.
 */
using SQLite;
using System;
using System.IO;
using BribeVex.UserData;

[assembly: Xamarin.Forms.Dependency(typeof(BribeVex.Droid.SQLiteDB))]

namespace BribeVex.Droid
{
    class SQLiteDB : ISQLiteDB
    {
        public SQLiteAsyncConnection GetConnection()
        {
            var dbName = "BribeVexDB.db3";
            string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = Path.Combine(documentsPath, dbName);

            // The true flag stores DateTime values as ticks.
            return new SQLiteAsyncConnection(path, true);
        }
    }
}
