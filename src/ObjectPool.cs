/*
 * Pools instances of one PoolableObject prefab and hands them out on request. Rent asks each live
 * entry, in list order, to accept a rental stamped with a running counter, and moves the accepted
 * entry to the end of the list. When none accepts, the Shortage rule decides: Skip returns null,
 * Add instantiates one more, and Take forcibly returns the entry with the smallest RentN value and
 * rents it again. ReturnAll and Empty reset the counter to 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LORNEREX
{
    public class ObjectPool<T> where T : PoolableObject
    {
        public enum Shortage
        {
            Skip,
            Add,
            Take,
        }

        private T _prefab;
        private PoolableObject.ActivateMode _activateMode;
        private Transform _parent;
        private List<T> _pool;
        private int _n;

        /// <summary>
        /// reserve instances are made up front; the default 0 creates none, leaving the first Rent
        /// to the Shortage rule.
        /// </summary>
        public ObjectPool(T prefab, PoolableObject.ActivateMode activateMode, Transform parent, int reserve = 0)
        {
            _prefab = prefab;
            _activateMode = activateMode;
            _parent = parent;
            _pool = new List<T>();
            _n = 0;
            Add(reserve);
        }

        public void Add(int num)
        {
            for (int i = 0; i < num; ++i)
            {
				// Each clone gets the activate mode and parent through SetPool before it joins the
				// pool.
				T obj = GameObject.Instantiate(_prefab) as T;
                obj.SetPool(_activateMode, _parent);
                _pool.Add(obj);
            }
        }

        public T Rent(bool active, Shortage shortage)
        {
            int num = int.MaxValue;
            int target = -1;
            for (int i = 0; i < _pool.Count; ++i)
            {
                // Entries whose GameObject was destroyed test false and are skipped, but stay in
                // the list.
                if (_pool[i])
                {
                    if (_pool[i].Rent(active, _n))
                    {
                        _n++;
                        T obj = _pool[i];
						// Remove then Insert at Count moves the entry to the end, so entries
						// rented longest ago drift toward the front and are asked first.
						_pool.Remove(obj);
						_pool.Insert(_pool.Count, obj);
                        return obj;
                    }
                    // Tracks the entry with the smallest RentN, and ties keep the earliest.
                    // Example: busy entries returning 4, 7 and 2 make the third the Take target.
                    int n = _pool[i].RentN();
                    if (n < num)
                    {
                        num = n;
                        target = i;
                    }
                }
            }

            // The new entry is appended last, so index Count-1 is the one just created; its Rent
            // result is not checked.
            if (shortage == Shortage.Add)
            {
                Add(1);
                _pool[_pool.Count-1].Rent(active, _n);
                _n++;
                return _pool[_pool.Count - 1];
            }
            else if (shortage == Shortage.Take)
            {
                if (target != -1)
                {
                    _pool[target].Return();
                    _pool[target].Rent(active, _n);
                    _n++;
                    T obj = _pool[target];
					_pool.Remove(obj);
					_pool.Insert(_pool.Count, obj);
                    return obj;
                }
                // Take still returns null when no live entry exists, as in an empty pool.
                return null;
            }

            return null;
        }

        public void Return(T po)
        {
            if (po)
            {
                po.Return();
            }
        }

        public void ReturnAll()
        {
            for (int i = 0; i < _pool.Count; ++i)
            {
                if (_pool[i])
                {
                    _pool[i].Return();
                }
            }
            // The counter reset goes with returning every entry.
            _n = 0;
        }

        public void Empty()
        {
            for (int i = 0; i < _pool.Count; ++i)
            {
                if (_pool[i])
                {
                    GameObject.Destroy(_pool[i].gameObject);
                }
            }
            _pool.Clear();
            _n = 0;
        }

        public int Count()
        {
            if (_pool == null) return 0;
            return _pool.Count;
        }
    }
}
