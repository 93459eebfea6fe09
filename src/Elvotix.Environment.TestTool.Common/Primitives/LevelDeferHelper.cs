using System;

namespace Elvotix.Environment.TestTool.Common.Primitives
{
    /// <summary>
    /// Reference-counted scope: the first Defer runs onFirstEnter, and disposing the last handle
    /// still open runs onLastExit. Nested Defer calls in between run neither.
    /// </summary>
    public sealed class LevelDeferHelper
    {
        private readonly Action _onFirstEnter;
        private readonly Action _onLastExit;
        private int _level;

        public LevelDeferHelper(Action onFirstEnter, Action onLastExit)
        {
            _onFirstEnter = onFirstEnter ?? throw new ArgumentNullException(nameof(onFirstEnter));
            _onLastExit = onLastExit ?? throw new ArgumentNullException(nameof(onLastExit));
        }

        public IDisposable Defer()
        {
            if (++_level == 1)
            {
                _onFirstEnter();
            }

            return new Level(this);
        }

        private void Exit()
        {
            if (--_level == 0)
            {
                _onLastExit();
            }
        }

        /// <summary>
        /// One handle leaves its level once, however often it is disposed.
        /// </summary>
        private sealed class Level : IDisposable
        {
            private LevelDeferHelper _owner;

            public Level(LevelDeferHelper owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                var owner = _owner;
                _owner = null;
                owner?.Exit();
            }
        }
    }
}
