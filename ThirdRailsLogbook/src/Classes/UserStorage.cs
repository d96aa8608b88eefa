using System.Linq;
using ThirdRailsCore.Classes;

namespace ThirdRailsLogbook.Classes
{
    /// <summary>
    /// Storage helper for Users
    /// </summary>
    public class UserStorage
    {
        private string _fileName = string.Empty;

        public UserStorage(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Get stored user
        /// </summary>
        public User GetUser()
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var users = db.GetCollection<User>("users");
                // Only one user is expected; if more are stored, the first found is returned, or
                // null when none.
                return users.FindAll().FirstOrDefault();
            }
        }

        /// <summary>
        /// Store user
        /// </summary>
        public void StoreUser(User user)
        {
            using (var db = new LiteDB.LiteDatabase(_fileName))
            {
                var users = db.GetCollection<User>("users");

                // Delete any user.
                users.FindAll().ToList().ForEach(n => users.Delete(n.Id));

                // Add new user.
                users.Insert(user);
            }
        }
    }
}
