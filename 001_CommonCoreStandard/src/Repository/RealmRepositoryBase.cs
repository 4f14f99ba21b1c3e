/*
 * Wraps Realm database operations so that a RealmException turns into a false return value and is
 * not thrown. Other exception types still propagate. Every operation reaches the database through
 * the Realm property, which calls RealmHelper.GetInstance on each access. The retrieval methods
 * copy their results into Lists and hand back an empty list on failure.
 */
using Common.CoreStandard.Helpers;
using Realms;
using Realms.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.CoreStandard.Repository
{
    public class RealmRepositoryBase
    {
        /// <summary>
        /// This is evaluated on each access, so Delete fetches the instance twice: once to begin
        /// the transaction and once to remove the object.
        /// </summary>
        protected Realm Realm => RealmHelper.GetInstance();

        public bool Write(Action action)
        {
            try
            {
                Realm.Write(action);
                return true;
            }
            catch (RealmException)
            {
                return false;
            }
        }

        /// <summary>
        /// This returns true even when no object has the key, and element is then null.
        /// </summary>
        public bool Find<TElement>(string key, out TElement element)
            where TElement : RealmObject
        {
            try
            {
                element = Realm.Find<TElement>(key);
                return true;
            }
            catch (RealmException)
            {
                element = null;
                return false;
            }
        }

        public bool Delete(RealmObject objToDelete)
        {
            try
            {
                // Delete opens its own transaction. If Remove throws, the transaction is disposed
                // without Commit, which rolls the removal back.
                using (var t = Realm.BeginWrite())
                {
                    Realm.Remove(objToDelete);
                    t.Commit();
                    return true;
                }
            }
            catch (RealmException)
            {
                return false;
            }
        }

        public bool TryRetrieve<TElement>(Func<TElement, bool> predicate, out List<TElement> result)
            where TElement : RealmObject
        {
            try
            {
                // The predicate is a Func, so Where runs as LINQ-to-objects over every stored
                // object in memory. It is not translated into a Realm query.
                var predRes = Realm.All<TElement>().Where(predicate);
                result = predRes.ToList();
                return true;
            }
            catch (RealmException)
            {
                result = new List<TElement>();
                return false;
            }
        }

        public bool TryRetrieve<TElement>(out List<TElement> result)
            where TElement : RealmObject
        {
            try
            {
                result = Realm.All<TElement>().ToList();
                return true;
            }
            catch (RealmException)
            {
                result = new List<TElement>();
                return false;
            }
        }
    }
}
