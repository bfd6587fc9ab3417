using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TemplateObjet
{
    /// <summary>
    /// Two-level cache: a class name groups keys, and named triggers clear whole classes.
    /// </summary>
    public class UCache
    {
        public class UseClassEventArgs
        {
            public readonly String UsedClass;

            public UseClassEventArgs(String className)
            {
                UsedClass = className;
            }
        }

        public delegate void UseClassEventHandler(UCache source, UseClassEventArgs args);
        public event UseClassEventHandler UseClass;

        /// <summary>
        /// Shared process-wide instance; separate instances do not share entries or triggers.
        /// </summary>
        public static readonly UCache GlobalCache = new UCache();

        // La structure de niveau 1 de ConcurrentDictionary est partagée
        readonly ConcurrentDictionary<String, ConcurrentDictionary<String, Object>> _CacheData = new ConcurrentDictionary<String, ConcurrentDictionary<String, Object>>();
        readonly ConcurrentDictionary<String, String[]> _InvalidationTriggers = new ConcurrentDictionary<String, String[]>();

        public delegate Object FetchAndStoreHandler();

        // InvalidateAll raffraichit TOUT
        public void InvalidateAll()
        {
            // Removes every class, so the next Store for each class raises UseClass again;
            // registered triggers are kept.
            _CacheData.Clear();
        }

        // Invalide soit toutes les entrées d'une classe, soit une seule
        public void Invalidate(String className, String key = null)
        {
            ConcurrentDictionary<String, Object> entries = null;
            if (_CacheData.TryGetValue(className, out entries))
            {
                // A null key clears the entire class but keeps its dictionary, so UseClass is not
                // raised again for it.
                if (key == null)
                    entries.Clear();
                else
                {
                    Object discarded;
                    entries.TryRemove(key, out discarded);
                }
            }
        }


        // Enregistre quelles classes sont invalidées par quels triggers.
        public void DoInvalidate(String onClass, params String[] whenTriggered)
        {
            if (whenTriggered != null)
            {
                foreach (var t in whenTriggered)
                {
                    // Triggers are stored trimmed and lower case, and ExecuteTriggers looks them
                    // up the same way.
                    var trigger = t.Trim().ToLower();


                    // The array is replaced copy-on-write under a lock so two concurrent
                    // registrations on one trigger do not lose a class.
                    lock (_InvalidationTriggers)
                    {


                        var classes = _InvalidationTriggers.GetOrAdd(trigger, k => new String[0]);
                        var newClasses = new String[classes.Length + 1];
                        if (classes.Length > 0)
                            classes.CopyTo(newClasses, 0);
                        // Registering the same class twice on one trigger adds it twice;
                        // invalidation then simply runs twice.
                        newClasses[newClasses.Length - 1] = onClass;
                        _InvalidationTriggers.AddOrUpdate(trigger, newClasses, (k, n) => newClasses);

                    }
                }
            }
        }


        // Cette méthode permet d'obtenir la liste des triggers qui invalideront le cache pour la classe spécifiée.
        // Si onClass est omis, retourne tous les triggers enregistrés.
        public String[] GetInvalidationTriggers(String onClass = null)
        {
            // Each trigger appears once in the result even if it names the class several times.
            var list = new List<String>();
            foreach (var r in _InvalidationTriggers)
                foreach (var n in r.Value)
                    if (n == onClass || onClass == null)
                    {
                        if (!list.Contains(r.Key))
                            list.Add(r.Key);
                    }

            return list.ToArray();
        }

        /// <summary>
        /// Déclenche une ou plusieurs invalidations de cache, d'après le trigger.
        /// </summary>
        /// <param name="trigger">Le trigger à déclencher.</param>
        public void ExecuteTriggers(String trigger)
        {
            if (trigger != null)
            {
                String[] InvalidatedClasses = null;
                if (_InvalidationTriggers.TryGetValue(trigger.Trim().ToLower(), out InvalidatedClasses))
                {
                    foreach (var iclass in InvalidatedClasses)
                    {
                        this.Invalidate(iclass);
                    }
                }
            }

        }

        /// <summary>
        /// Déclenche une ou plusieurs invalidations de cache, d'après les triggers.
        /// </summary>
        /// <param name="triggers">Les triggers à déclencher.</param>
        public void ExecuteTriggers(IEnumerable<String> triggers)
        {
            if (triggers != null)
            {
                foreach (var trigger in triggers)
                {
                    String[] InvalidatedClasses = null;
                    if (_InvalidationTriggers.TryGetValue(trigger.Trim().ToLower(), out InvalidatedClasses))
                    {
                        foreach (var iclass in InvalidatedClasses)
                        {
                            this.Invalidate(iclass);
                        }
                    }
                }
            }

        }

        public void Store(String className, String key, Object value)
        {
            if (key == null)
                throw new ArgumentNullException();

            // UseClass fires only when a class is first created; under concurrency GetOrAdd can
            // run the factory more than once, so the event may fire twice.
            var entries = _CacheData.GetOrAdd(className, k =>
                {
                    if (UseClass != null)
                        UseClass(this, new UseClassEventArgs(className));
                    return new ConcurrentDictionary<String, Object>();
                });

            // Null values are accepted and cached like any other value.
            entries.AddOrUpdate(key, value, (k, o) => value);
        }

        /// <summary>
        /// Retourne une entrée du cache. Si l'entrée n'existe pas, la méthode ifNotExistsCall sera appelée et son retour sera automatiquement stocké.
        /// </summary>
        /// <param name="className">Classe du cache.</param>
        /// <param name="key">Clé du cache.</param>
        /// <param name="ifNotExistsCall">Callback permettant de générer une nouvelle instance, en cas d'absence de l'entrée dans le cache.</param>
        /// <returns>Une instance du cache. <b>Il est important de considérer les valeurs retournées comme des instances à lecture seule.</b></returns>
        public Object Fetch(String className, String key, FetchAndStoreHandler ifNotExistsCall = null)
        {
            if (key == null)
                throw new ArgumentNullException();

            Object value = null;
            var found = false;

            ConcurrentDictionary<String, Object> dic;

            if (_CacheData.TryGetValue(className, out dic))
            {
                // A cached null counts as found, so the callback is not called again for it.
                if (dic.TryGetValue(key, out value))
                    found = true;
            }

            if (!found && ifNotExistsCall != null)
            {
                // The callback runs outside any lock, so concurrent misses on the same key may
                // each call it, and the last Store wins.
                value = ifNotExistsCall();
                this.Store(className, key, value);
            }

            return value;
        }
    }
}
