/*
 * Wraps events of the WPF InputManager in weak event managers, one nested sealed class per event,
 * each built like the element managers: StartListening attaches the inherited DeliverEvent to the
 * event and StopListening detaches it. The InputManager for a thread is commonly kept for that
 * thread's lifetime, so a direct subscription would keep listeners alive; routing through
 * DeliverEvent leaves only the manager referenced. Each class uses the InputManager instance it is
 * given as source rather than reading InputManager.Current.
 */
using System;
using System.Windows.Input;

namespace Elvotix.Environment.TestTool.UI.Common.WeakEventManagers
{
    public static class InputManagerWeakEventManagers
    {
        /// <summary>
        /// EnterMenuMode and LeaveMenuMode carry plain EventArgs and come as a pair.
        /// </summary>
        public sealed class EnterMenuMode : WeakEventManagerBase<EnterMenuMode, InputManager, EventArgs>
        {
            protected override void StartListening(InputManager source)
            {
                source.EnterMenuMode += DeliverEvent;
            }

            protected override void StopListening(InputManager source)
            {
                source.EnterMenuMode -= DeliverEvent;
            }
        }

        /// <summary>
        /// HitTestInvalidatedAsync also uses plain EventArgs; only the event name differs from
        /// EnterMenuMode.
        /// </summary>
        public sealed class HitTestInvalidatedAsync : WeakEventManagerBase<HitTestInvalidatedAsync, InputManager, EventArgs>
        {
            protected override void StartListening(InputManager source)
            {
                source.HitTestInvalidatedAsync += DeliverEvent;
            }

            protected override void StopListening(InputManager source)
            {
                source.HitTestInvalidatedAsync -= DeliverEvent;
            }
        }

        public sealed class LeaveMenuMode : WeakEventManagerBase<LeaveMenuMode, InputManager, EventArgs>
        {
            protected override void StartListening(InputManager source)
            {
                source.LeaveMenuMode += DeliverEvent;
            }

            protected override void StopListening(InputManager source)
            {
                source.LeaveMenuMode -= DeliverEvent;
            }
        }

        /// <summary>
        /// The four input-staging managers cover PreProcessInput, PreNotifyInput, PostNotifyInput
        /// and PostProcessInput; the two Notify events share NotifyInputEventArgs, while the
        /// Process events use their own argument types.
        /// </summary>
        public sealed class PostNotifyInput : WeakEventManagerBase<PostNotifyInput, InputManager, NotifyInputEventArgs>
        {
            protected override void StartListening(InputManager source)
            {
                source.PostNotifyInput += DeliverEvent;
            }

            protected override void StopListening(InputManager source)
            {
                source.PostNotifyInput -= DeliverEvent;
            }
        }

        public sealed class PostProcessInput : WeakEventManagerBase<PostProcessInput, InputManager, ProcessInputEventArgs>
        {
            protected override void StartListening(InputManager source)
            {
                source.PostProcessInput += DeliverEvent;
            }

            protected override void StopListening(InputManager source)
            {
                source.PostProcessInput -= DeliverEvent;
            }
        }

        public sealed class PreNotifyInput : WeakEventManagerBase<PreNotifyInput, InputManager, NotifyInputEventArgs>
        {
            protected override void StartListening(InputManager source)
            {
                source.PreNotifyInput += DeliverEvent;
            }

            protected override void StopListening(InputManager source)
            {
                source.PreNotifyInput -= DeliverEvent;
            }
        }

        /// <summary>
        /// PreProcessInputEventArgs is the only argument type here that lets a listener cancel the
        /// input before it is processed.
        /// </summary>
        public sealed class PreProcessInput : WeakEventManagerBase<PreProcessInput, InputManager, PreProcessInputEventArgs>
        {
            protected override void StartListening(InputManager source)
            {
                source.PreProcessInput += DeliverEvent;
            }

            protected override void StopListening(InputManager source)
            {
                source.PreProcessInput -= DeliverEvent;
            }
        }
    }
}
