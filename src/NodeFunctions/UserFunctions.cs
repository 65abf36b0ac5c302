/*
 * Exposes user and role operations as named asynchronous delegates that share one UserService and
 * one UserRoleService per Functions() call. Each delegate reads its request dictionary, calls a
 * service and returns a fresh response dictionary. Exceptions raised inside a delegate's try block
 * become an "error" entry holding the message. saveUser first looks up the username to choose
 * between update and insert. authenticate attaches the user record only after the credentials are
 * accepted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuabeVan.Services;
namespace QuabeVan.NodeFunctions
{
    public class UserFunctions : INodeFunctionSet
    {

        public object Functions()
        {
            UserService userService = new UserService();
            UserRoleService roleService = new UserRoleService();
            return new {
                    getRoles = new Func<object, Task<object>>(async (i) =>
                    {
                        // getRoles ignores the request contents. The cast still runs outside the
                        // try, so a non-dictionary input faults the returned task instead of
                        // producing an "error" entry.
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();


                        try
                        {
                            responseDictionary.Add("roles", roleService.GetData());
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    saveUser = new Func<object, Task<object>>(async (i)=> {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                           string username = (string)requestDictionary["username"];
                           string password = (string)requestDictionary["password"];
                           string firstName = (string)requestDictionary["firstname"];
                           string lastName = (string)requestDictionary["lastname"];
                           string email = (string)requestDictionary["email"];
                           string mobile = (string)requestDictionary["mobile"];
                           // roleId must arrive as a boxed int. A long or double throws
                           // InvalidCastException before any user is built.
                           int roleId = (int)requestDictionary["roleId"];

                            var user = new Domain.User();
                            user.Username = username;
                            user.FirstName = firstName;
                            user.LastName = lastName;
                            user.Email = email;
                            user.Mobile = mobile;
                            user.RoleId = roleId;
                            user.Password = password;

                            // An existing user is recognised when GetUser returns an object whose
                            // Username is not empty. If GetUser returns null, this line throws and
                            // the catch reports the failure instead of saving.
                            if (userService.GetUser(username).Username != String.Empty)
                            {
                                //edit
                                userService.Update(user);
                            }
                            else
                            {
                                //save
                                userService.Insert(user);
                            }
                            Console.WriteLine("returning the user....");
                            responseDictionary.Add("saved", true);
                            // The reply echoes the User object built from the request rather than
                            // re-reading it after the save.
                            responseDictionary.Add("user", user);
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),

                    getUser = new Func<object, Task<object>>(async (i)=> {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                            string username = (string)requestDictionary["username"];

                            // Passes back whatever GetUser returns, including the empty result
                            // that saveUser treats as absent, without turning it into an error.
                            var user = userService.GetUser(username);
                            responseDictionary.Add("user", user);
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                    getUsers = new Func<object, Task<object>>(async (i)=> {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                            responseDictionary.Add("users", userService.GetData());
                            return responseDictionary;

                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                     }),
                    deleteUser = new Func<object, Task<object>>(async (i)=> {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                            string username = (string)requestDictionary["username"];
                            // The inner catch logs and rethrows, so a failed delete is logged
                            // twice and then reported by the outer catch. "deleted" is added only
                            // when Delete returns normally.
                            try
                            {
                                userService.Delete(username);
                                responseDictionary.Add("deleted", true);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e);
                                throw;
                            }
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                     enableUser = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                            string username = (string)requestDictionary["username"];
                            // Parsing the value's text accepts a bool or the strings true and
                            // false in any letter case. Values such as 1 or yes throw
                            // FormatException, and a null value throws NullReferenceException;
                            // both become an "error" entry.
                            bool enabled = Boolean.Parse(requestDictionary["enabled"].ToString());
                            userService.EnableUser(username, enabled);
                            // Success returns an empty dictionary.
                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }

                    }),
                     getUsersByRole = new Func<object, Task<object>>(async (i) =>
                    {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                            // roleId must arrive as a boxed int, as in saveUser.
                            int roleId = (int)requestDictionary["roleId"];

                            var users = userService.GetUserByRole(roleId);

                            responseDictionary.Add("users", users);

                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                    }),
                     authenticate = new Func<object, Task<object>>(async (i)=> {
                        var requestDictionary = (IDictionary<string, object>)i;
                        IDictionary<string, object> responseDictionary = new Dictionary<string, object>();
                        try
                        {
                            string username = (string)requestDictionary["username"];
                            string password = (string)requestDictionary["password"];
                            //logic to find the user (username, password) after that return the confircmation.
                            bool isvalid = userService.Authenticate(username, password);

                            // A rejected login gets only "valid" set to false, with no user and no
                            // reason. An accepted login triggers a second lookup to attach the
                            // user record.
                            if (isvalid)
                            {
                                responseDictionary.Add("valid", isvalid);
                                responseDictionary.Add("user", userService.GetUser(username));
                            }
                            else
                            {
                                responseDictionary.Add("valid", false);
                            }

                            return responseDictionary;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            responseDictionary.Add("error", e.Message);
                            return responseDictionary;
                        }
                     })

                };
        }
    }
}
