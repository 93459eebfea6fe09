/*
 * Generic base for weak event managers: a derived manager supplies how to hook and unhook the
 * event on a typed source and gains static Add and Remove methods for listeners and handlers. The
 * static methods go through one manager instance per manager type, created on first use and
 * registered with WeakEventManager. The untyped StartListening and StopListening that
 * WeakEventManager calls are sealed here and forward to the typed abstract versions after a cast.
 */
using System;
using System.Windows;

namespace Elvotix.Environment.TestTool.UI.Common.WeakEventManagers
{
    /// <summary>
    /// The self-referencing TManager constraint lets the static members create and return the
    /// concrete derived manager.
    /// </summary>
    public abstract class WeakEventManagerBase<TManager, TEventSource, TEventArgs>
        : WeakEventManager
        where TManager : WeakEventManagerBase<TManager, TEventSource, TEventArgs>, new()
        where TEventArgs : EventArgs
    {
        protected static TManager CurrentManager
        {
            get
            {
                var managerType = typeof(TManager);

                // If no manager of this type is registered yet, one is created through new() and
                // registered, so later calls reuse it.
                if (!(GetCurrentManager(managerType) is TManager manager))
                {
                    manager = new TManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        protected abstract void StartListening(TEventSource source);
        protected abstract void StopListening(TEventSource source);

        public static void AddListener(TEventSource source, IWeakEventListener listener)
            => CurrentManager.AddListenerImpl(source, listener);

        public static void RemoveListener(TEventSource source, IWeakEventListener listener)
            => CurrentManager.RemoveListenerImpl(source, listener);

        public static void AddHandler(TEventSource source, EventHandler<TEventArgs> handler)
            => CurrentManager.AddHandlerImpl(source, handler);

        public static void RemoveHandler(TEventSource source, EventHandler<TEventArgs> handler)
            => CurrentManager.RemoveHandlerImpl(source, handler);

        /// <summary>
        /// The Impl methods are virtual so a derived manager can add steps; each rejects a null
        /// argument with ArgumentNullException before calling the protected base method.
        /// </summary>
        protected virtual void AddListenerImpl(TEventSource source, IWeakEventListener listener)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (listener == null) throw new ArgumentNullException(nameof(listener));

            base.ProtectedAddListener(source, listener);
        }

        protected virtual void RemoveListenerImpl(TEventSource source, IWeakEventListener listener)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (listener == null) throw new ArgumentNullException(nameof(listener));

            base.ProtectedRemoveListener(source, listener);
        }

        protected virtual void AddHandlerImpl(TEventSource source, EventHandler<TEventArgs> handler)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (handler == null) throw new ArgumentNullException(nameof(handler));

            base.ProtectedAddHandler(source, handler);
        }

        protected virtual void RemoveHandlerImpl(TEventSource source, EventHandler<TEventArgs> handler)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            if (handler == null) throw new ArgumentNullException(nameof(handler));

            base.ProtectedRemoveHandler(source, handler);
        }

        /// <summary>
        /// A ListenerList typed by TEventArgs matches the EventHandler&lt;TEventArgs&gt; delegates
        /// passed to AddHandler.
        /// </summary>
        protected override ListenerList NewListenerList() => new ListenerList<TEventArgs>();

        protected sealed override void StartListening(object source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // A source of a type other than TEventSource throws InvalidCastException here.
            StartListening((TEventSource) source);
        }

        protected sealed override void StopListening(object source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            StopListening((TEventSource) source);
        }
    }
}
