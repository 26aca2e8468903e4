// Stand-in for UniRx's core (Unit, IConnectableObservable, Observable.Empty/FromCoroutine/Catch/PublishLast,
// Subscribe, AddTo): small push-based observables over System.IObservable. FromCoroutine runs the coroutine on a
// hidden MonoBehaviour of the engine stand-in ("MainThreadDispatcher"); AddTo disposes when the GameObject is
// destroyed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;

        public bool Equals(Unit other)
        {
            return true;
        }

        public override bool Equals(object obj)
        {
            return obj is Unit;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override string ToString()
        {
            return "()";
        }
    }

    public interface IConnectableObservable<T> : IObservable<T>
    {
        IDisposable Connect();
    }

    public static class Observable
    {
        public static IObservable<T> Empty<T>()
        {
            return new AnonymousObservable<T>(observer =>
            {
                observer.OnCompleted();
                return Disposable.Empty;
            });
        }

        /// <summary>Each subscription starts the coroutine on the dispatcher; disposing stops it.</summary>
        public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
        {
            return new AnonymousObservable<T>(observer =>
            {
                var gate = new Disposable();
                var guarded = new AnonymousObserver<T>(
                    x => { if (!gate.IsDisposed) observer.OnNext(x); },
                    e => { if (!gate.IsDisposed) observer.OnError(e); },
                    () => { if (!gate.IsDisposed) observer.OnCompleted(); });
                MainThreadDispatcher runner = MainThreadDispatcher.Instance;
                Coroutine running = runner.StartCoroutine(Guard(coroutine(guarded), guarded, gate));
                gate.onDispose = () =>
                {
                    if (runner)
                    {
                        runner.StopCoroutine(running);
                    }
                };
                return gate;
            });
        }

        private static IEnumerator Guard<T>(IEnumerator routine, IObserver<T> observer, Disposable gate)
        {
            while (!gate.IsDisposed)
            {
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    yield break;
                }
                if (!more)
                {
                    yield break;
                }
                yield return routine.Current;
            }
        }

        public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
            where TException : Exception
        {
            return new AnonymousObservable<T>(observer =>
            {
                var inner = new Disposable();
                IDisposable outer = source.Subscribe(new AnonymousObserver<T>(
                    observer.OnNext,
                    e =>
                    {
                        if (e is TException ex)
                        {
                            inner.Set(errorHandler(ex).Subscribe(observer));
                        }
                        else
                        {
                            observer.OnError(e);
                        }
                    },
                    observer.OnCompleted));
                return new Disposable(() =>
                {
                    outer.Dispose();
                    inner.Dispose();
                });
            });
        }

        /// <summary>Shares one subscription to the source and hands its last value and completion to every observer, late ones too.</summary>
        public static IConnectableObservable<T> PublishLast<T>(this IObservable<T> source)
        {
            return new LastValueConnectable<T>(source);
        }
    }

    public static class ObservableExtensions
    {
        /// <summary>An error with no handler is thrown, as UniRx does.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new AnonymousObserver<T>(onNext, e => throw e, () => { }));
        }
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes when the GameObject is destroyed (at once if it already is).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            Triggers.ObservableDestroyTrigger trigger = gameObject.GetComponent<Triggers.ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<Triggers.ObservableDestroyTrigger>();
            }
            trigger.AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }

    /// <summary>Hidden object whose MonoBehaviour runs the coroutines of FromCoroutine; made again if destroyed.</summary>
    internal class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher instance;

        internal static MainThreadDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }
    }

    internal class Disposable : IDisposable
    {
        internal static readonly IDisposable Empty = new Disposable();

        internal Action onDispose;
        private IDisposable inner;

        internal Disposable(Action onDispose = null)
        {
            this.onDispose = onDispose;
        }

        internal bool IsDisposed { get; private set; }

        internal void Set(IDisposable d)
        {
            if (IsDisposed)
            {
                d.Dispose();
                return;
            }
            inner = d;
        }

        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            inner?.Dispose();
            onDispose?.Invoke();
        }
    }

    internal class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;

        internal AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            this.subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subscribe(observer);
        }
    }

    /// <summary>Observer that stops after the first error or completion.</summary>
    internal class AnonymousObserver<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action<Exception> onError;
        private readonly Action onCompleted;
        private bool stopped;

        internal AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value)
        {
            if (!stopped)
            {
                onNext(value);
            }
        }

        public void OnError(Exception error)
        {
            if (!stopped)
            {
                stopped = true;
                onError(error);
            }
        }

        public void OnCompleted()
        {
            if (!stopped)
            {
                stopped = true;
                onCompleted();
            }
        }
    }

    /// <summary>Observers in a list, each removed by disposing its subscription.</summary>
    internal class ObserverList<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        internal IDisposable Add(IObserver<T> observer)
        {
            observers.Add(observer);
            return new Disposable(() => observers.Remove(observer));
        }

        internal IObserver<T>[] TakeAll(bool clear)
        {
            IObserver<T>[] all = observers.ToArray();
            if (clear)
            {
                observers.Clear();
            }
            return all;
        }
    }

    internal class LastValueConnectable<T> : IConnectableObservable<T>, IObserver<T>
    {
        private readonly IObservable<T> source;
        private readonly ObserverList<T> observers = new ObserverList<T>();
        private IDisposable connection;
        private bool hasValue;
        private T last;
        private bool completed;
        private Exception error;

        internal LastValueConnectable(IObservable<T> source)
        {
            this.source = source;
        }

        public IDisposable Connect()
        {
            if (connection == null)
            {
                var d = new Disposable(() => connection = null);
                connection = d;
                d.Set(source.Subscribe(this));
            }
            return connection;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (error != null)
            {
                observer.OnError(error);
                return Disposable.Empty;
            }
            if (completed)
            {
                Replay(observer);
                return Disposable.Empty;
            }
            return observers.Add(observer);
        }

        private void Replay(IObserver<T> observer)
        {
            if (hasValue)
            {
                observer.OnNext(last);
            }
            observer.OnCompleted();
        }

        public void OnNext(T value)
        {
            if (!completed && error == null)
            {
                hasValue = true;
                last = value;
            }
        }

        public void OnError(Exception e)
        {
            if (!completed && error == null)
            {
                error = e;
                foreach (IObserver<T> o in observers.TakeAll(true))
                {
                    o.OnError(e);
                }
            }
        }

        public void OnCompleted()
        {
            if (!completed && error == null)
            {
                completed = true;
                foreach (IObserver<T> o in observers.TakeAll(true))
                {
                    Replay(o);
                }
            }
        }
    }
}
