// Stand-in for QFramework's FSM<T>: states keyed by id with enter/update actions, one current state.
using System;
using System.Collections.Generic;

namespace QFramework
{
    /// <summary>
    /// The actions of one state, set fluently: FSM.State(id).OnEnter(...).OnUpdate(...).
    /// </summary>
    public class FSMState
    {
        private Action _onEnter;
        private Action _onUpdate;

        public FSMState OnEnter(Action onEnter)
        {
            _onEnter = onEnter;
            return this;
        }

        public FSMState OnUpdate(Action onUpdate)
        {
            _onUpdate = onUpdate;
            return this;
        }

        internal void Enter()
        {
            _onEnter?.Invoke();
        }

        internal void Update()
        {
            _onUpdate?.Invoke();
        }
    }

    public class FSM<T>
    {
        private readonly Dictionary<T, FSMState> _states = new Dictionary<T, FSMState>();
        private FSMState _currentState;
        private Action<T, T> _onStateChanged;

        public T CurrentStateId { get; private set; }

        /// <summary>
        /// The state with this id, made on first use.
        /// </summary>
        public FSMState State(T id)
        {
            FSMState state;
            if (!_states.TryGetValue(id, out state))
            {
                state = new FSMState();
                _states.Add(id, state);
            }
            return state;
        }

        public void OnStateChanged(Action<T, T> onStateChanged)
        {
            _onStateChanged += onStateChanged;
        }

        /// <summary>
        /// Enters the state without telling OnStateChanged; it also re-enters the current state.
        /// </summary>
        public void StartState(T id)
        {
            FSMState state;
            if (_states.TryGetValue(id, out state))
            {
                _currentState = state;
                CurrentStateId = id;
                state.Enter();
            }
        }

        /// <summary>
        /// Moves to another state: does nothing before StartState, for an unknown id, or for the
        /// state already current.
        /// </summary>
        public void ChangeState(T id)
        {
            if (_currentState == null || EqualityComparer<T>.Default.Equals(id, CurrentStateId))
            {
                return;
            }
            FSMState state;
            if (_states.TryGetValue(id, out state))
            {
                var previousId = CurrentStateId;
                _currentState = state;
                CurrentStateId = id;
                _onStateChanged?.Invoke(previousId, id);
                state.Enter();
            }
        }

        public void Update()
        {
            _currentState?.Update();
        }
    }
}
