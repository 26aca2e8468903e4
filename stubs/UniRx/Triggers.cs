// Stand-in for UniRx.Triggers (UpdateAsObservable and the trigger components behind it, the destroy trigger used by
// AddTo) and the UniRx.Toolkit namespace: trigger components added on demand to the GameObject; the update trigger
// pushes Unit from its Update in the engine stand-in's frame loop and completes its observers when destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null)
            {
                return Observable.Empty<Unit>();
            }
            ObservableUpdateTrigger trigger = component.gameObject.GetComponent<ObservableUpdateTrigger>();
            if (trigger == null)
            {
                trigger = component.gameObject.AddComponent<ObservableUpdateTrigger>();
            }
            return new AnonymousObservable<Unit>(trigger.Observers.Add);
        }
    }

    public class ObservableUpdateTrigger : MonoBehaviour
    {
        private ObserverList<Unit> observers;
        private ObservableUpdateTrigger observersOwner;

        /// <summary>Belongs to this component; a copied component starts with none.</summary>
        internal ObserverList<Unit> Observers
        {
            get
            {
                if (observers == null || !ReferenceEquals(observersOwner, this))
                {
                    observers = new ObserverList<Unit>();
                    observersOwner = this;
                }
                return observers;
            }
        }

        private void Update()
        {
            foreach (IObserver<Unit> o in Observers.TakeAll(false))
            {
                o.OnNext(Unit.Default);
            }
        }

        private void OnDestroy()
        {
            foreach (IObserver<Unit> o in Observers.TakeAll(true))
            {
                o.OnCompleted();
            }
        }
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private List<IDisposable> disposables;
        private ObservableDestroyTrigger disposablesOwner;
        private bool calledDestroy;

        internal void AddDisposableOnDestroy(IDisposable disposable)
        {
            if (calledDestroy)
            {
                disposable.Dispose();
                return;
            }
            if (disposables == null || !ReferenceEquals(disposablesOwner, this))
            {
                disposables = new List<IDisposable>();
                disposablesOwner = this;
            }
            disposables.Add(disposable);
        }

        private void OnDestroy()
        {
            calledDestroy = true;
            if (disposables != null && ReferenceEquals(disposablesOwner, this))
            {
                foreach (IDisposable d in disposables.ToArray())
                {
                    d.Dispose();
                }
                disposables.Clear();
            }
        }
    }
}

namespace UniRx.Toolkit
{
    /// <summary>Marker: src imports UniRx.Toolkit but uses none of its types.</summary>
    internal static class ToolkitMarker
    {
    }
}
