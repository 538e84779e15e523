/*
 * Drives the combat skill system through the engine loop and checks damage, healing, shields,
 * timed stat modifiers, cooldowns and conditional skills against exact HP and attack values. Each
 * test begins with Fighters, which resets the environment and seeds the random generator, so no
 * test depends on an earlier one. Time passes only through EngineLoop.Step and Run. Durations and
 * cooldowns are therefore checked by running the loop to just before and just after their end.
 */
using System.Collections.Generic;
using CombatSkillSystem;
using CombatSkillSystem.Examples;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The combat skill system on the engine loop, with the shipped SkillConfig, SkillEffectConfig and
    /// ConditionConfig: 1001 a physical hit of 20, 1002 a magical hit of 35 with a burn, 1003 heals 30 when half
    /// the HP is lost; effect 4 heals 30, 7 is a shield of 50, 8 is +20% attack for 3 s. Fighters have the
    /// default stats (100 HP, defense 5, so a hit of d deals d * 10 / 15).
    /// </summary>
    public class CombatTests
    {
        /// <summary>
        /// A fresh loop and two started fighters; a fixed random seed, under which no hit is a critical one.
        /// </summary>
        static (ExampleCharacter a, ExampleCharacter b) Fighters()
        {
            // The reset comes before seeding and creating, so both fighters are made on the fresh
            // loop.
            TestEnv.Reset();
            // With another seed a roll could turn critical and the exact HP asserts below would
            // fail.
            Random.InitState(1);
            var a = TestEnv.Create<ExampleCharacter>("A");
            var b = TestEnv.Create<ExampleCharacter>("B");
            // One step starts the new components before any test uses them.
            EngineLoop.Step();
            return (a, b);
        }

        [Fact]
        public void DamageSkillHitsOnce()
        {
            var (a, b) = Fighters();
            SkillManager.Instance.InitializeSkill(a, 1002);

            a.UseActiveSkill(1002, b);

            // 35 magical damage against defense 5 deals 35 * 10 / 15 ≈ 23.333, leaving ≈ 76.667.
            // The last argument compares to 3 decimals.
            Assert.Equal(100f - 35f * 10f / 15f, b.CurrentHp, 3);
            // A burn with a single stack shows the skill applied its effects once.
            Assert.Equal(1, EffectManager.Instance.GetEffectsByType(b, EffectType.Burn)[0].StackCount);
        }

        [Fact]
        public void HealRestoresHp()
        {
            var (a, _) = Fighters();
            a.CurrentHp = 50f;

            // Effect 4 heals 30, so 50 becomes 80, still under the 100 maximum.
            EffectManager.Instance.ApplyEffect(4, a, a);

            Assert.Equal(80f, a.CurrentHp, 3);
        }

        [Fact]
        public void ShieldAbsorbsDamage()
        {
            var (a, b) = Fighters();
            EffectManager.Instance.ApplyEffect(7, b, b);

            // True damage ignores defense, so all 30 goes into the 50 shield, which keeps 20. HP
            // stays at 100.
            b.TakeDamage(30f, DamageType.True, a);
            Assert.Equal(100f, b.CurrentHp, 3);

            // The 20 left in the shield takes part of the second 30. The other 10 reaches HP (100
            // → 90), and the emptied shield is removed.
            b.TakeDamage(30f, DamageType.True, a);
            Assert.Equal(90f, b.CurrentHp, 3);
            Assert.False(b.HasEffect(EffectType.Shield));
        }

        [Fact]
        public void StatModifierEndsWithItsDuration()
        {
            var (a, b) = Fighters();
            EffectManager.Instance.ApplyEffect(8, a, a);

            // At 2.5 s the 3 s modifier still holds. 20 * 1.2 = 24, and 24 * 10 / 15 = 16, so HP
            // is 84.
            EngineLoop.Run(2.5f);
            b.TakeDamage(20f, DamageType.Physical, a);
            Assert.Equal(100f - 20f * 1.2f * 10f / 15f, b.CurrentHp, 3);

            // At 3.5 s in total the modifier has ended. HP is reset so the second hit, 20 * 10 /
            // 15 ≈ 13.333, is measured alone.
            EngineLoop.Run(1f);
            b.CurrentHp = 100f;
            b.TakeDamage(20f, DamageType.Physical, a);
            Assert.Equal(100f - 20f * 10f / 15f, b.CurrentHp, 3);
        }

        [Fact]
        public void StatModifiersAreNotCompoundedAndRevertWhenTheyEnd()
        {
            var (a, _) = Fighters();
            // The assert implies base attack 10, with effect 5's 5% and effect 8's 20% added to
            // each other. Compounded they would give 10 * 1.05 * 1.2 = 12.6, not 12.5.
            EffectManager.Instance.ApplyEffect(5, a, a);
            EffectManager.Instance.ApplyEffect(8, a, a);
            Assert.Equal(10f * 1.25f, a.AttackPower, 3);

            // Only effect 8 has ended by now, and removing it takes away just its own 20%.
            EngineLoop.Run(3.5f);
            Assert.Equal(10f * 1.05f, a.AttackPower, 3);
        }

        [Fact]
        public void AllEnemiesSkillPassesOverDeadAndEmptySlots()
        {
            var (a, b) = Fighters();
            var dead = TestEnv.Create<ExampleCharacter>("C");
            EngineLoop.Step();
            dead.CurrentHp = 0f;
            // The enemies field is set by name to b, a fighter at 0 HP and a null slot.
            TestEnv.Set(TestEnv.Create<CombatManager>(), "enemies", new List<CombatEntity> { b, dead, null });
            // A one-level AllEnemies skill with effect 1. The assert shows effect 1 lands as a hit
            // of 20 before defense.
            var config = new SkillConfig { ID = 1, TargetType = TargetType.AllEnemies, MaxLevel = 1, EffectIDs = new[] { 1 } };
            SkillManager.Instance.RegisterSkill(new ActiveSkill(config), a);
            var warnings = new List<string>();
            // Application.logMessageReceived is static, so the handler is removed right after the
            // skill use.
            void OnLog(string message, string stackTrace, LogType type) { if (type == LogType.Warning) warnings.Add(message); }
            Application.logMessageReceived += OnLog;

            a.UseActiveSkill(1);
            Application.logMessageReceived -= OnLog;

            Assert.Equal(100f - 20f * 10f / 15f, b.CurrentHp, 3);
            // No warning means the dead and null slots were passed over silently.
            Assert.Empty(warnings);
        }

        [Fact]
        public void SetEffectTestEquipsThePieces()
        {
            var (a, _) = Fighters();
            SkillManager.Instance.AddEquipmentSkills(a, EquipmentType.TankSet, 0);
            var example = TestEnv.Create<SkillSystemExample>();
            example.character1 = a;

            example.TestSetEffect();
            // At 0.5 s the defense bonus is not there yet. By 1.5 s it is, so it arrives somewhere
            // in between.
            EngineLoop.Run(0.5f);
            Assert.False(a.HasEffect(EffectType.DefenseBonus));

            EngineLoop.Run(1f);
            Assert.True(a.HasEffect(EffectType.DefenseBonus));
        }

        [Fact]
        public void SkillOnCooldownCannotBeUsed()
        {
            var (a, b) = Fighters();
            SkillManager.Instance.InitializeSkill(a, 1001);
            a.UseActiveSkill(1001, b);
            float hp = b.CurrentHp;

            // At 0.7 s skill 1001 is still on cooldown, so HP is unchanged.
            EngineLoop.Run(0.7f);
            a.UseActiveSkill(1001, b);
            Assert.Equal(hp, b.CurrentHp);

            // At 1.1 s in total the cooldown is over and the hit lands.
            EngineLoop.Run(0.4f);
            a.UseActiveSkill(1001, b);
            Assert.True(b.CurrentHp < hp);
        }

        [Fact]
        public void ConditionalSkillFiresWhenItsConditionHolds()
        {
            var (a, _) = Fighters();
            SkillManager.Instance.InitializeSkill(a, 1003);

            // Losing 40 of 100 is under half, so skill 1003 does not fire.
            a.CurrentHp = 60f;
            Assert.Equal(60f, a.CurrentHp, 3);

            // Losing 60 is over half, so 1003 heals 30 and HP ends at 70. No loop step runs, so
            // the condition is checked when HP is set.
            a.CurrentHp = 40f;
            Assert.Equal(70f, a.CurrentHp, 3);
        }
    }
}
