/*
 * Holds the shared timing, stacking and target state for a combat effect and drives the subclass
 * hooks from it. An effect is built with its config, source and level, and Apply then binds a
 * target and calls OnApply. Update should only run after Apply, because the tick hooks use the
 * target. Each Update counts the remaining time down, fires OnTick when the tick timer reaches the
 * configured interval, then calls OnUpdate. CanStack and Stack merge another instance with the
 * same effect ID into this one according to the config's stack type.
 */
using UnityEngine;

namespace CombatSkillSystem
{
    public abstract class BaseEffect : IEffect
    {
        protected SkillEffectConfig config;
        protected ICombatEntity source;
        protected ICombatEntity target;
        protected int level;
        /// <summary>
        /// Starts at 1, and subclasses multiply their per-hit amounts by it, so it must stay at
        /// least 1.
        /// </summary>
        protected int stackCount;
        /// <summary>
        /// Seconds, and only decremented while positive, so one step can take it slightly below
        /// zero.
        /// </summary>
        protected float remainingTime;
        public bool remainForever;
        /// <summary>
        /// Seconds since the last tick.
        /// </summary>
        protected float tickTimer;

        public int EffectID => config.ID;
        public SkillEffectConfig Config => config;
        public int Level
        {
            get => level;
            set => level = value;
        }
        public int StackCount
        {
            get => stackCount;
            // Clamped to the range 1 to MaxStack, so 0 becomes 1 and values past the cap become
            // MaxStack.
            set => stackCount = Mathf.Clamp(value, 1, config.MaxStack);
        }
        public float RemainingTime
        {
            get => remainingTime;
            set => remainingTime = value;
        }
        public ICombatEntity Source => source;
        public ICombatEntity Target => target;
        public bool RemainForever
        {
            get => remainForever;
            set => remainForever = value;
        }

        public BaseEffect(SkillEffectConfig config, ICombatEntity source, int level = 1)
        {
            this.config = config;
            this.source = source;
            this.level = level;
            this.stackCount = 1;
            // Duration is in milliseconds, so 2500 becomes 2.5 seconds.
            this.remainingTime = config.Duration / 1000f;
            // A negative Duration marks the effect as permanent, while 0 gives 0 seconds and is
            // not permanent.
            this.remainForever = config.Duration < 0;
            this.tickTimer = 0f;
        }

        /// <summary>
        /// This overwrites the level field, but amounts that subclasses compute in their
        /// constructors keep the constructor's level.
        /// </summary>
        public virtual void Apply(ICombatEntity target, ICombatEntity source, int level = 1)
        {
            this.target = target;
            this.source = source;
            this.level = level;
            OnApply();
        }

        public virtual void Remove()
        {
            OnRemove();
        }

        public virtual void Update(float deltaTime)
        {
            if (remainingTime > 0)
            {
                remainingTime -= deltaTime;
            }

            if (config.TickInterval > 0)
            {
                tickTimer += deltaTime;
                // The interval is also in milliseconds. With 1000 and steps of 0.3 seconds, the
                // tick fires on the fourth step at 1.2 seconds. The timer is reset to 0, so the
                // extra 0.2 is not carried over and at most one tick fires per Update.
                if (tickTimer >= config.TickInterval / 1000f)
                {
                    OnTick();
                    tickTimer = 0f;
                }
            }

            OnUpdate(deltaTime);
        }

        public virtual bool CanStack(IEffect other)
        {
            if (other.EffectID != EffectID) return false;

            // A stack already at the cap refuses any further merge, whatever the stack type.
            if (stackCount >= config.MaxStack) return false;

            switch (config.StackType)
            {
                case StackType.None:
                    return false;
                case StackType.Duration:
                case StackType.Intensity:
                case StackType.Independent:
                    return true;
                default:
                    return false;
            }
        }

        public virtual void Stack(IEffect other)
        {
            switch (config.StackType)
            {
                case StackType.Duration:
                    // Keeps the longer of the two times rather than adding them, so 3 and 5
                    // seconds give 5.
                    remainingTime = Mathf.Max(remainingTime, other.RemainingTime);
                    break;
                case StackType.Intensity:
                    stackCount = Mathf.Min(stackCount + 1, config.MaxStack);
                    remainingTime = Mathf.Max(remainingTime, other.RemainingTime);
                    break;
                case StackType.Independent:
                    stackCount = Mathf.Min(stackCount + 1, config.MaxStack);
                    break;
            }
        }

        protected virtual void OnTick()
        {
        }

        protected virtual void OnUpdate(float deltaTime)
        {
        }

        public virtual float GetValue(float parameter) => 0f;

        protected abstract void OnApply();
        protected abstract void OnRemove();
    }
}
