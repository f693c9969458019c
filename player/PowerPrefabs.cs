using System;
using System.Reflection;
using RSP;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// Each power-up's gameplay prefab as the power's prefab holds it: the first commit's power
    /// master for that power, its main behaviour with its move (along the road, or laid on it),
    /// its two triggers and its area, the car effect it puts on the car it hits, and the visual
    /// effects its master hands on (blank art). The power's type comes from the game's
    /// parameters; a tag that no master of the first commit carries gets the blank bullet, which
    /// only plays its launch effect.
    /// </summary>
    public static class PowerPrefabs
    {
        /// <summary>Each power-up's type by tag, as the game's parameters give them.</summary>
        static readonly PowerUpType[] s_types =
        {
            PowerUpType.Speedy, PowerUpType.Defensive, PowerUpType.Fixed, PowerUpType.Fixed, PowerUpType.Ahead, PowerUpType.Fixed, PowerUpType.Ahead,
            PowerUpType.Area, PowerUpType.Ahead, PowerUpType.Area, PowerUpType.Ahead, PowerUpType.Fixed, PowerUpType.Ahead, PowerUpType.Ahead,
            PowerUpType.Speedy, PowerUpType.Area, PowerUpType.Ahead, PowerUpType.Area, PowerUpType.Fixed,
        };

        public static GameObject Build(PowerUpTag tag)
        {
            switch (tag)
            {
                case PowerUpTag.Turbo: return Master<PowerMasterSuperP_ctrl>(tag, Effect<PowerBhvCarEffectKinematicSpeed_ctrl>());
                case PowerUpTag.Shield: return Master<PowerMasterShield_ctrl>(tag, Shield());
                case PowerUpTag.ExplosiveEggs: return Master<PowerMasterExplosiveEgg_ctrl>(tag, Stun(StunType.Somersault), "m_prefabExplosiveEggBody", Laid<PowerMainBhvExplosiveEgg_ctrl>("m_powerBhvMoveLocate", "m_prefabAreaEffect"));
                case PowerUpTag.OilSplash: return Master<PowerMasterOilPatch_ctrl>(tag, Effect<PowerBhvCarEffectSlip_ctrl>(), "m_prefabOilPatchBody", Laid<PowerMainBhvOilPatch_ctrl>());
                case PowerUpTag.Bubble: return Master<PowerMasterBubble_ctrl>(tag, Effect<PowerBhvCarEffectKinematicSpeed_ctrl>(), "m_prefabBubbleProjectile", Runner<PowerMainBhvBubble_ctrl>(), "m_projectileLifetime");
                case PowerUpTag.Gum: return Master<PowerMasterGum_ctrl>(tag, Effect<PowerBhvCarEffectKinematicSpeed_ctrl>(), "m_prefabGumProjectile", Runner<PowerMainBhvGum_ctrl>());
                case PowerUpTag.Coconuts: return Master<PowerMasterCoconuts_ctrl>(tag, Stun(StunType.Spinning), "m_prefabCocoProjectile", Runner<PowerMainBhvCoconut_ctrl>());
                case PowerUpTag.Freeze: return Master<PowerMasterFreeze_ctrl>(tag, Effect<PowerBhvCarEffectFreeze_ctrl>(), "m_prefabIceProjectile", Runner<PowerMainBhvFreeze_ctrl>(), "m_projectileLifetime");
                case PowerUpTag.MegaRocket: return Master<PowerMasterBigMissile_ctrl>(tag, Stun(StunType.Somersault), "m_prefabMissileProjectile", Runner<PowerMainBhvBigMissile_ctrl>());
                case PowerUpTag.Wave: return Master<PowerMasterStunWave_ctrl>(tag, Stun(StunType.Spinning), "m_prefabAreaDetector", Area());
                case PowerUpTag.Fireball: return Master<PowerMasterFireBall_ctrl>(tag, Stun(StunType.Spinning), "m_prefabFireballProjectile", Runner<PowerMainBhvFireBall_ctrl>());
                case PowerUpTag.Spikes: return Master<PowerMasterCharPunk_ctrl>(tag, Stun(StunType.Spinning), "m_prefabSpikesBody", Laid<PowerMainBhvSpikes_ctrl>());
                case PowerUpTag.Flash: return Master<PowerMasterTeleport_ctrl>(tag, Effect<PowerBhvCarEffectKinematicSpeed_ctrl>());
                case PowerUpTag.Grenada: return Master<PowerMasterGrenada_ctrl>(tag, Stun(StunType.Somersault), "m_prefabGrenadaBody", Laid<PowerMainBhvGrenada_ctrl>("m_powerBhvMove", "m_areaEffect"));
                case PowerUpTag.PixelWave: return Master<PowerMasterPixelWave_ctrl>(tag, Stun(StunType.Spinning), "m_prefabPixelWaveProjectile", Runner<PowerMainBhvPixelWave_ctrl>());
                default: return Master<PowerMasterBlankBullet_ctrl>(tag, null);
            }
        }

        #region MASTER
        /// <summary>The master with its tag, its type, its stats at the first level's, its car
        /// effect, its main behaviour or area (into the field named), and its visual effects.</summary>
        static GameObject Master<T>(PowerUpTag tag, PowerBhvCarEffect_ctrl carEffect, string partField = null, Component part = null, string lifetimeField = null) where T : PowerMaster_ctrl
        {
            GameObject go = SceneFill.NewPrefab(tag + "Power");
            T master = go.AddComponent<T>();
            Set(master, "m_powerupTag", tag);
            Set(master, "m_powerupType", s_types[(int)tag - 1]);
            float intensity = tag == PowerUpTag.Shield ? 1f : s_types[(int)tag - 1] == PowerUpType.Speedy ? 1.2f : 0.7f;
            master.powerStats = new PowerSharedStats_smodel { energyCost = 3f, cooldown = 6f, effectInCarDuration = 2f, effectIntensity = intensity };
            if (carEffect != null)
                Set(master, "m_prefabBhvCarEffect", carEffect);
            if (part != null)
                Set(master, partField, part);
            // A projectile lives for as long as a track takes to drive.
            if (lifetimeField != null)
                Set(master, lifetimeField, 10f);
            Effects(master);
            return go;
        }

        /// <summary>Every visual effect a master hands on, by its name: launch, body, hit, charge, idle, stop.</summary>
        static void Effects(PowerMaster_ctrl master)
        {
            for (Type t = master.GetType(); t != typeof(PowerMaster_ctrl); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.FieldType == typeof(GameObject) && field.Name.StartsWith("m_prefabVFX"))
                        field.SetValue(master, Vfx(field.Name));
        }

        static GameObject Vfx(string field)
        {
            Type kind = field.Contains("Launch") ? typeof(VFX_Launch) : field.Contains("Charge") || field.Contains("Countdown") ? typeof(VFX_Charge)
                : field.Contains("Body") ? typeof(VFX_Projectile) : field.Contains("Idle") || field.Contains("Ground") || field.Contains("Patch") ? typeof(VFX_Idle)
                : field.Contains("Stop") ? typeof(VFX_Destroy) : typeof(VFX_Hit);
            GameObject vfx = SceneFill.NewPrefab(field.Substring(2));
            vfx.AddComponent(kind);
            SceneFill.Fill(new[] { vfx });
            return vfx;
        }
        #endregion

        #region BEHAVIOURS
        /// <summary>A projectile that runs along the road after the cars ahead.</summary>
        static T Runner<T>() where T : MonoBehaviour
        {
            GameObject go = SceneFill.NewPrefab(typeof(T).Name);
            PowerBhvMoveFollower_ctrl move = go.AddComponent<PowerBhvMoveFollower_ctrl>();
            Set(move, "m_height", 0.8f);
            Set(move, "m_distanceVsHeight", AnimationCurve.Linear(0f, 1f, 1f, 1f));
            Set(move, "m_distanceVsOffset", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(move, "m_adaptingDistance", 10f);
            return Body<T>(go, "m_powerBhvMove", move);
        }

        /// <summary>A body laid on the road ahead of its car, with its blast area when it has one.</summary>
        static T Laid<T>(string moveField = "m_powerBhvMove", string areaField = null) where T : MonoBehaviour
        {
            GameObject go = SceneFill.NewPrefab(typeof(T).Name);
            PowerBhvMoveLocate_ctrl move = go.AddComponent<PowerBhvMoveLocate_ctrl>();
            Set(move, "m_timeVsHeight", AnimationCurve.Linear(0f, 0f, 1f, 0f));
            Set(move, "m_timeVsOffset", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            T body = Body<T>(go, moveField, move);
            if (areaField != null)
            {
                PowerBhvAreaSphereDetect_ctrl area = RaceScenes.Child<PowerBhvAreaSphereDetect_ctrl>(go.transform, "Area");
                Set(area, "m_affectableLayer", (LayerMask)(1 << RaceScenes.CarLayer));
                Set(body, areaField, area);
            }
            return body;
        }

        /// <summary>The main behaviour on its body: its move, the trigger that finds the cars and the
        /// target trigger that leads the cars' detectors to it.</summary>
        static T Body<T>(GameObject go, string moveField, PowerBhvMove_ctrl move) where T : MonoBehaviour
        {
            T body = go.AddComponent<T>();
            Set(body, moveField, move);
            Set(body, "m_collDetector", Trigger(go, "Detector", false));
            Set(body, "m_collTarget", Trigger(go, "Target", true));
            return body;
        }

        static RemoteTrigger_Ctrl Trigger(GameObject power, string name, bool access)
        {
            SphereCollider sphere = RaceScenes.Child<SphereCollider>(power.transform, name);
            sphere.isTrigger = true;
            sphere.radius = 1.5f;
            if (access)
            {
                sphere.gameObject.layer = RaceScenes.PowerLayer;
                sphere.gameObject.AddComponent<MainObjectsAccess>();
            }
            return sphere.gameObject.AddComponent<RemoteTrigger_Ctrl>();
        }

        /// <summary>The area that finds the cars around the power as it goes off.</summary>
        static PowerBhvAreaSphereDetect_ctrl Area()
        {
            PowerBhvAreaSphereDetect_ctrl area = SceneFill.NewPrefab("AreaDetector").AddComponent<PowerBhvAreaSphereDetect_ctrl>();
            Set(area, "m_affectableLayer", (LayerMask)(1 << RaceScenes.CarLayer));
            return area;
        }
        #endregion

        #region CAR EFFECTS
        static T Effect<T>() where T : PowerBhvCarEffect_ctrl
        {
            return SceneFill.NewPrefab(typeof(T).Name).AddComponent<T>();
        }

        static PowerBhvCarEffect_ctrl Stun(StunType stunType)
        {
            PowerBhvCarEffectStun_ctrl stun = Effect<PowerBhvCarEffectStun_ctrl>();
            Set(stun, "m_stunType", stunType);
            return stun;
        }

        /// <summary>The shield: its collider around the car, which stops what comes at it.</summary>
        static PowerBhvCarEffect_ctrl Shield()
        {
            PowerBhvCarEffectShield_ctrl shield = Effect<PowerBhvCarEffectShield_ctrl>();
            SphereCollider collider = shield.gameObject.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            collider.radius = 3f;
            Set(shield, "m_colliderShield", (Collider)collider);
            return shield;
        }
        #endregion

        static void Set(object target, string field, object value) { RaceScenes.Set(target, field, value); }
    }
}
