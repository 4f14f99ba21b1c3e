/*
 * Asks the web service for user details on a list of contacts, through either an obsolete command
 * or the current one. Each command has an overload taking Contact objects and one taking bare ids.
 * The id overloads wrap each id in a new Contact and delegate to the list overload. Both list
 * overloads flatten the contacts with toDictionary and pass byLogin and saveInContent through
 * unchanged.
 */
using Common.CoreStandard.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace Common.CoreStandard.Repository
{
    public class ContactsRepository
    {
        /// <summary>
        /// Callers get a compiler warning that points them to UpdateContacts, which sends a
        /// different command.
        /// </summary>
        [Obsolete("Метод вызывает устаревший расчет. Пожалуйста используйте Update Contacts")]
        public static Task<List<Contact>> UpdateContactsInfo(
            List<Contact> contacts, bool byLogin)
        {
            return WebServiceHelper.Execute<List<Contact>>(
                "DESKTOP.GETUSERS", new { users = toDictionary(contacts), bylogin = byLogin });
        }
        
        [Obsolete("Метод вызывает устаревший расчет. Пожалуйста используйте Update Contacts")]
        public static Task<List<Contact>> UpdateContactsInfo(List<string> contactsIds, bool byLogin)
        {
            // Contacts built from bare ids carry only the id, so their Hash is whatever the
            // Contact(string) constructor leaves.
            var contacts = new List<Contact>();
            foreach (var id in contactsIds)
            {
                contacts.Add(new Contact(id));
            }
            return UpdateContactsInfo(contacts, byLogin);
        }

        public static Task<List<Contact>> UpdateContacts(
            List<Contact> contacts, bool byLogin, bool saveInContent = false)
        {
            return WebServiceHelper.Execute<List<Contact>>(
                "GETUSERSINFO", new { users = toDictionary(contacts), bylogin = byLogin, savecontent = saveInContent });
        }
        
        /// <summary>
        /// saveInContent has no default here, so a call with a List&lt;string&gt; must pass all
        /// three arguments.
        /// </summary>
        public static Task<List<Contact>> UpdateContacts(List<string> contactsIds, bool byLogin, bool saveInContent)
        {
            var contacts = new List<Contact>();
            foreach (var id in contactsIds)
            {
                contacts.Add(new Contact(id));
            }
            return UpdateContacts(contacts, byLogin, saveInContent);
        }
        
        /// <summary>
        /// Builds one USERID/HASH dictionary per contact, in input order. An empty input gives an
        /// empty list, and contacts must not be null.
        /// </summary>
        private static List<Dictionary<string, string>> toDictionary(IEnumerable<Contact> contacts)
        {
            var res = new List<Dictionary<string, string>>();
            foreach (var contact in contacts)
            {
                res.Add(new Dictionary<string, string>
                {
                    {"USERID", contact.UserId},
                    {"HASH", contact.Hash},
                });
            }
            return res;
        }
    }
}
