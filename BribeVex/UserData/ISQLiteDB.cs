using SQLite;

namespace BribeVex.UserData
{
    /// <summary>
    /// Platform contract for opening the app's local database.
    /// </summary>
    public interface ISQLiteDB
    {
        SQLiteAsyncConnection GetConnection();
    }
}
