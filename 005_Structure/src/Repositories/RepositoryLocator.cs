/*
 * Creates one instance per repository type on demand from registered factories, caches it, and
 * sets its Locator to this object so repositories can resolve each other.
 */
using System;
using System.Collections.Generic;

namespace Structure.Repositories
{
    /// <summary>
    /// resolves repository dependencies
    /// </summary>
    internal class RepositoryLocator
    {
        private Dictionary<Type, Func<DataRepository>> _functions;
        private Dictionary<Type, DataRepository> _repositories;

        public RepositoryLocator()
        {
            Reset();
        }

        private void Reset()
        {
            _repositories = new Dictionary<Type, DataRepository>();
            _functions = new Dictionary<Type, Func<DataRepository>>();
        }

        public void Register<T>(Func<T> resolver) where T : DataRepository
        {
            // The first registration for a type wins; later ones are ignored without notice.
            if (!_functions.ContainsKey(typeof(T)))
            {
                _functions.Add(typeof(T), resolver);
            }
        }

        public T Resolve<T>() where T : DataRepository
        {
            var type = typeof(T);
            if (!_repositories.ContainsKey(type))
            {
                // An unregistered type throws KeyNotFoundException from the dictionary indexer.
                // Each factory runs at most once, on the first Resolve for its type.
                var repository = _functions[type]();
                repository.Locator = this;
                _repositories[type] = repository;
            }

            return (T)_repositories[type];
        }
    }
}
