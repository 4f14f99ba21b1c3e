// Stand-in for the Realm package (not served here): a small object store kept in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Realms.Exceptions;

namespace Realms
{
    public abstract class RealmObject
    {
    }

    public class RealmConfiguration
    {
        public ulong SchemaVersion { get; set; }
        public byte[] EncryptionKey { get; set; }
    }

    public class Realm
    {
        // Every configuration here names the default path, so there is one store.
        private static readonly Store _defaultStore = new Store();

        private readonly Store _store;

        private Realm(Store store)
        {
            _store = store;
        }

        /// <summary>
        /// Every instance works on the same store; the first configuration's key locks it.
        /// </summary>
        public static Realm GetInstance(RealmConfiguration config)
        {
            // Any key length is accepted here, and a missing key counts as empty; Realm requires a
            // 64-byte key.
            var key = config?.EncryptionKey ?? new byte[0];
            lock (_defaultStore)
            {
                if (_defaultStore.EncryptionKey == null)
                {
                    _defaultStore.EncryptionKey = key;
                }
                else if (!_defaultStore.EncryptionKey.SequenceEqual(key))
                {
                    throw new RealmException("The store is encrypted with another key.");
                }
            }
            return new Realm(_defaultStore);
        }

        public void Write(Action action)
        {
            using (var transaction = BeginWrite())
            {
                action();
                transaction.Commit();
            }
        }

        public Transaction BeginWrite()
        {
            return new Transaction(_store);
        }

        /// <summary>
        /// Unlike Realm, which throws when a managed object's properties change outside a write
        /// transaction, this stub checks only adding and removing.
        /// </summary>
        public void Add<T>(T obj, bool update = false) where T : RealmObject
        {
            _store.CheckInWrite();
            lock (_store)
            {
                if (_store.Objects.Contains(obj))
                {
                    return;
                }
                var primaryKey = primaryKeyProperty(obj.GetType());
                if (primaryKey != null)
                {
                    var key = primaryKey.GetValue(obj)?.ToString();
                    var existing = _store.Objects.FirstOrDefault(o => o.GetType() == obj.GetType() && primaryKey.GetValue(o)?.ToString() == key);
                    if (existing != null)
                    {
                        if (!update)
                        {
                            throw new RealmException($"An object of {obj.GetType().Name} with primary key {key} already exists.");
                        }
                        _store.Objects.Remove(existing);
                    }
                }
                _store.Objects.Add(obj);
            }
        }

        public void Remove(RealmObject obj)
        {
            _store.CheckInWrite();
            lock (_store)
            {
                if (!_store.Objects.Remove(obj))
                {
                    throw new RealmException("The object is not in the store.");
                }
            }
        }

        /// <summary>
        /// The object of T whose primary key (its Id property) has this value, or null.
        /// </summary>
        public T Find<T>(string primaryKey) where T : RealmObject
        {
            var property = primaryKeyProperty(typeof(T));
            if (property == null)
            {
                throw new RealmException($"{typeof(T).Name} has no primary key.");
            }
            lock (_store)
            {
                return _store.Objects.OfType<T>().FirstOrDefault(o => o.GetType() == typeof(T) && property.GetValue(o)?.ToString() == primaryKey);
            }
        }

        /// <summary>
        /// The result is a copy taken under the lock, so later adds and removes do not show in it;
        /// Realm's results are live and follow the store.
        /// </summary>
        public IQueryable<T> All<T>() where T : RealmObject
        {
            lock (_store)
            {
                return _store.Objects.OfType<T>().Where(o => o.GetType() == typeof(T)).ToList().AsQueryable();
            }
        }

        /// <summary>
        /// The primary key is any public Id property here; Realm instead uses the property marked
        /// with its PrimaryKey attribute.
        /// </summary>
        private static PropertyInfo primaryKeyProperty(Type type)
        {
            return type.GetProperty("Id", BindingFlags.Public | BindingFlags.Instance);
        }

        internal class Store
        {
            private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
            private int _writerThread;

            public byte[] EncryptionKey { get; set; }
            public List<RealmObject> Objects { get; } = new List<RealmObject>();

            /// <summary>
            /// One write transaction at a time: another thread waits, the same thread may not
            /// open a second one.
            /// </summary>
            public void EnterWrite()
            {
                if (_writerThread == Environment.CurrentManagedThreadId)
                {
                    throw new RealmException("A write transaction is already open on this thread.");
                }
                _writeLock.Wait();
                _writerThread = Environment.CurrentManagedThreadId;
            }

            public void ExitWrite()
            {
                _writerThread = 0;
                _writeLock.Release();
            }

            public void CheckInWrite()
            {
                if (_writerThread == 0)
                {
                    throw new RealmException("Objects can be added or removed only inside a write transaction.");
                }
            }
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Realm.Store _store;
        private readonly List<RealmObject> _before;
        private bool _done;

        internal Transaction(Realm.Store store)
        {
            _store = store;
            _store.EnterWrite();
            lock (_store)
            {
                _before = _store.Objects.ToList();
            }
        }

        public void Commit()
        {
            if (_done)
            {
                throw new RealmException("The transaction is already finished.");
            }
            _done = true;
            _store.ExitWrite();
        }

        /// <summary>
        /// Without a Commit, the objects added or removed in the transaction are put back as they
        /// were (changes to the objects' own properties stay).
        /// </summary>
        public void Dispose()
        {
            // Realm's rollback also undoes property changes made in the transaction; here only the
            // store's membership is restored.
            if (_done)
            {
                return;
            }
            lock (_store)
            {
                _store.Objects.Clear();
                _store.Objects.AddRange(_before);
            }
            _done = true;
            _store.ExitWrite();
        }
    }
}

namespace Realms.Exceptions
{
    public class RealmException : Exception
    {
        public RealmException(string message) : base(message)
        {
        }
    }
}
