/*
 * Converts users between the domain User type and the Data.User entity through a UserAdapter, and
 * stores them through a generic repository. Each method opens its own repository on
 * Data.DataAccess.NodeJsContext inside a using block, so nothing is held between calls except the
 * adapter. Lookups, updates, deletes and authentication all find users by username through
 * GetById.
 */
using System.Collections.Generic;
using System.Linq;
using QuabeVan.Domain;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Torravan.Data.Repository;

namespace QuabeVan.Services
{
    public class UserService : IDbOperations<User>
    {

        /// <summary>
        /// One adapter instance serves every method of this service object.
        /// </summary>
        Adapters.UserAdapter _adapter = new Adapters.UserAdapter();

        public void Insert(User obj)
        {
            using (Repository<Data.User> _userRepo = new Repository<Data.User>(Data.DataAccess.NodeJsContext))
            {
                _userRepo.Insert(_adapter.ConverttoDataObject(obj));
            }
        }

        public void Update(User obj)
        {
            using (Repository<Data.User> _userRepo = new Repository<Data.User>(Data.DataAccess.NodeJsContext))
            {
                // The stored entity is loaded and the adapter copies the new values onto it by
                // ref, so the repository updates a tracked object; an unknown username is silently
                // ignored.
                Data.User user = _userRepo.GetById(obj.Username);
                if (user != null)
                {
                    _adapter.UpdateToDataObj(obj, ref user);
                    _userRepo.Update(user);
                }
            }
        }

        public void Delete(User obj)
        {
            using (Repository<Data.User> _userRepo = new Repository<Data.User>(Data.DataAccess.NodeJsContext))
            {
                _userRepo.Delete(obj.Username);
            }
        }

        public List<User> GetData()
        {
            List<User> users = new List<User>();
            using (Repository<Data.User> _userRepo = new Repository<Data.User>(Data.DataAccess.NodeJsContext))
            {
                // Role is loaded in the same query so the adapter can read it, and results are
                // converted while the repository is still open.
                var userIncludeRole = (from u in _userRepo.GetEntities().Include(i=>i.Role)
                                     select u);
                foreach (var u in userIncludeRole)
                {
                    users.Add(_adapter.ConvertToPresentation(u));
                }
            }
                return users;
        }


        public List<User> GetUserByRole(int roleId)
        {
            List<User> users = new List<User>();
            using (Repository<Data.User> _userRepo = new Repository<Data.User>(Data.DataAccess.NodeJsContext))
            {
                // The role filter runs in the query; an unmatched roleId gives an empty list.
                var userIncludeRole = _userRepo.GetEntities().Include(i => i.Role).Where(u => u.role_id == roleId);
                foreach (var u in userIncludeRole)
                {
                    users.Add(_adapter.ConvertToPresentation(u));
                }
            }
            return users;
        }

       

        public User GetUser(string username)
        {
            using (Repository<Data.User> _userRepo = new Repository<Data.User>(Data.DataAccess.NodeJsContext))
            {
                    Data.User user = _userRepo.GetById(username);
                if (user != null)
                {
                    return _adapter.ConvertToPresentation(user);
                }
                 
            }
            // A missing username returns a new empty User rather than null, so callers must
            // inspect its fields to detect absence.
            return new User();
        }

        public bool Authenticate(string username, string password)
        {
            using (Repository<Data.User> _userRepo = new Repository<Data.User>(Data.DataAccess.NodeJsContext))
            {
                // An unknown username and a wrong password both yield false, so callers cannot
                // tell them apart.
                Data.User user = _userRepo.GetById(username);
                if (user != null)
                {
                    if (Util.PasswordHash.ValidatePassword(password, user.password))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes by username alone, without a User object, and is visible only inside this
        /// assembly.
        /// </summary>
        internal void Delete(string username)
        {
            using (Repository<Data.User> _userRepo = new Repository<Data.User>(Data.DataAccess.NodeJsContext))
            {
                _userRepo.Delete(username);
            }
        }

        public void EnableUser(string username, bool enabled)
        {
            using (Repository<Data.User> _userRepo = new Repository<Data.User>(Data.DataAccess.NodeJsContext))
            {
                Data.User user = _userRepo.GetById(username);
                if (user != null)
                {
                    // Only the enabled flag changes, and a missing user is skipped without error.
                    user.enabled = enabled;
                    _userRepo.Update(user);
                }
            }
        }
    }
}
