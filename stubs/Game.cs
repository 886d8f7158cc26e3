// Stand-in for the game: content loading, catalogs, language, bodies with health, buffs, items,
// skills and equipment, landing, model overlays and effects. Its assets are blank placeholders.
// Each method that the plug-in hooks runs through the hooks added to it (see Hooks.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace RoR2 {
    public enum ItemIndex { None = -1 }
    public enum BuffIndex { None = -1 }
    public enum EquipmentIndex { None = -1 }
    public enum ItemTier { Tier1, Tier2, Tier3, NoTier }
    public enum ItemTag { Damage, Healing, Utility, AIBlacklist }

    public class ItemTierDef : ScriptableObject {
        public ItemTier tier;
    }

    public class ItemDef : ScriptableObject {
        public string nameToken, pickupToken, descriptionToken, loreToken;
        public ItemTag[] tags;
        public ItemTierDef _itemTierDef;
        public Sprite pickupIconSprite;
        public GameObject pickupModelPrefab;
        public bool canRemove, hidden;
        public ItemIndex itemIndex = ItemIndex.None;
        public ItemTier tier => _itemTierDef ? _itemTierDef.tier : ItemTier.NoTier;
    }

    public class BuffDef : ScriptableObject {
        public Color buffColor;
        public bool canStack, isDebuff;
        public EliteDef eliteDef;
        public Sprite iconSprite;
        public BuffIndex buffIndex = BuffIndex.None;
    }

    public class EffectDef {
        public GameObject prefab;
        public EffectDef(GameObject prefab) => this.prefab = prefab;
    }

    public class EliteDef : ScriptableObject { }
    public class SurvivorDef : ScriptableObject { }
    public class UnlockableDef : ScriptableObject { }
    public class NetworkSoundEventDef : ScriptableObject { }
    public struct ItemDisplayRule { }
    public struct ProcChainMask { }
    public struct EquipmentLocation { }
    public class DetachParticleOnDestroyAndEndEmission : MonoBehaviour { }

    /// <summary>The game's asset files: each path loads once, as a blank placeholder.</summary>
    static class GameAssets {
        static readonly Dictionary<string, Object> loaded = new();

        internal static T Load<T>(string path) where T : Object {
            if (!loaded.TryGetValue(path, out var asset)) loaded[path] = asset = Create(typeof(T), Path.GetFileNameWithoutExtension(path));
            return (T)asset;
        }

        static Object Create(Type type, string name) {
            if (type == typeof(GameObject)) {
                var prefab = new GameObject(name, false);
                if (name == "LaserTurbineBombExplosion") {
                    foreach (var part in new[] { "Sparklers/SubEmitter0", "Sparklers/Fireball", "Sparklers/Flash", "Slashes" })
                        Child(prefab, part).AddComponent<ParticleSystemRenderer>().sharedMaterial = new Material();
                    Child(prefab, "Slashes").AddComponent<ParticleSystem>();
                    Child(prefab, "EvisOverlapProjectileGhost").AddComponent<DetachParticleOnDestroyAndEndEmission>();
                    Child(prefab, "Point Light").AddComponent<Light>();
                }
                return prefab;
            }
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = name;
            // "Tier1Def" is the first tier.
            if (asset is ItemTierDef tierDef) tierDef.tier = (ItemTier)(name[4] - '1');
            if (asset is BuffDef buffDef) buffDef.iconSprite = new Sprite();
            return asset;
        }

        static GameObject Child(GameObject parent, string path) {
            foreach (var name in path.Split('/')) {
                var child = parent.transform.Find(name);
                if (!child) (child = new GameObject(name, false).transform).SetParent(parent.transform);
                parent = child.gameObject;
            }
            return parent;
        }
    }

    public static class LegacyResourcesAPI {
        public static T Load<T>(string path) where T : Object => GameAssets.Load<T>(path);
    }

    public static class Language {
        internal static readonly Dictionary<string, string> strings = new();
        public static string GetString(string token) => strings.TryGetValue(token, out var text) ? text : token;
    }

    public static class RoR2Application {
        public static event Action onLoadFinished;

        /// <summary>The game's start-up as plug-ins see it: content loads, then onLoadFinished is raised.</summary>
        public static void LoadGame() {
            ContentManager.LoadContent();
            new GameObject("GlobalEventManager").AddComponent<GlobalEventManager>();
            onLoadFinished?.Invoke();
        }
    }

    public static class Util {
        static readonly System.Random random = new();

        public static bool CheckRoll(float percentChance) => random.NextDouble() * 100 < percentChance;

        public static GameObject FindNetworkObject(NetworkInstanceId id) =>
            Object.FindObjectsOfType<NetworkIdentity>().FirstOrDefault(n => n.netId.Value == id.Value)?.gameObject;
    }

    public class EffectData {
        public Vector3 origin;
    }

    public static class EffectManager {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) {
            // An unregistered prefab throws in this stub. The game instead logs an error and
            // spawns nothing.
            if (!ContentManager.effectDefs.Any(d => d.prefab == effectPrefab)) throw new ArgumentException(effectPrefab.name + " is not in the game's effects");
            Object.Instantiate(effectPrefab).transform.position = effectData.origin;
        }
    }

    public class CharacterMaster : MonoBehaviour {
        public Inventory inventory => GetComponent<Inventory>();
    }

    public class Inventory : MonoBehaviour {
        readonly Dictionary<ItemIndex, int> items = new();
        public int equipmentCharges;

        public void GiveItem(ItemIndex itemIndex, int count = 1) => items[itemIndex] = GetItemCountEffective(itemIndex) + count;
        public int GetItemCountEffective(ItemIndex itemIndex) => items.TryGetValue(itemIndex, out var count) ? count : 0;
        public void DeductEquipmentCharges(int amount) => equipmentCharges -= amount;
    }

    public class DamageInfo {
        public GameObject attacker;
        public float damage;
    }

    public class HealthComponent : MonoBehaviour {
        public float health = 100, fullHealth = 100;
        public CharacterBody body => GetComponent<CharacterBody>();
        /// <summary>
        /// Only health counts in this stub, while the game's combinedHealth also adds shield and
        /// barrier, so fractions of it differ once a body has either.
        /// </summary>
        public float combinedHealth => health;
        public float fullCombinedHealth => fullHealth;
        public bool alive => health > 0;

        public void TakeDamage(DamageInfo damageInfo) => TakeDamageProcess(damageInfo);
        public void TakeDamageProcess(DamageInfo damageInfo) => On.RoR2.HealthComponent.Chain(ApplyDamage)(this, damageInfo);
        static void ApplyDamage(HealthComponent self, DamageInfo damageInfo) => self.health = Math.Max(0, self.health - damageInfo.damage);

        public void HealFraction(float fraction, ProcChainMask procChainMask) => health = Math.Min(fullHealth, health + fraction * fullCombinedHealth);
    }

    public class CharacterBody : NetworkBehaviour {
        public float baseMoveSpeed = 7, moveSpeed = 7, damage = 12;
        readonly Dictionary<BuffIndex, int> buffs = new();
        readonly List<(BuffDef buff, float time)> timedBuffs = new();

        public CharacterMaster master => GetComponent<CharacterMaster>();
        public Inventory inventory => master ? master.inventory : null;
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public Vector3 corePosition => transform.position;
        public event Action<GenericSkill> onSkillActivatedServer;

        public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;
        public int GetBuffCount(BuffDef buffDef) => buffs.TryGetValue(buffDef.buffIndex, out var count) ? count : 0;
        public void AddBuff(BuffDef buffDef) => buffs[buffDef.buffIndex] = buffDef.canStack ? GetBuffCount(buffDef) + 1 : 1;
        public void RemoveBuff(BuffDef buffDef) => buffs[buffDef.buffIndex] = Math.Max(0, GetBuffCount(buffDef) - 1);

        /// <summary>
        /// A new timer is added on every call. In the game, a buff that cannot stack and already
        /// has a timer keeps one timer, set to the longer duration. Here, adding it for 5 and then
        /// 2 leaves a count of 1 with two timers, and the 2-second timer ends first and removes the
        /// buff while 3 seconds remain.
        /// </summary>
        public void AddTimedBuff(BuffDef buffDef, float duration) {
            AddBuff(buffDef);
            timedBuffs.Add((buffDef, duration));
        }

        public void ClearTimedBuffs(BuffDef buffDef) {
            foreach (var timed in timedBuffs.Where(t => t.buff == buffDef).ToList()) {
                timedBuffs.Remove(timed);
                RemoveBuff(buffDef);
            }
        }

        /// <summary>
        /// Only moveSpeed is recomputed, as baseMoveSpeed times one plus the summed
        /// moveSpeedMultAdd, so 7 with 0.5 gives 10.5. The game recomputes every stat here.
        /// </summary>
        public void RecalculateStats() => moveSpeed = baseMoveSpeed * (1 + R2API.RecalculateStatsAPI.Raise(this).moveSpeedMultAdd);

        public void Start() => On.RoR2.CharacterBody.Chain(StartBody)(this);
        static void StartBody(CharacterBody self) => self.RecalculateStats();

        internal void OnSkillActivated(GenericSkill skill) => onSkillActivatedServer?.Invoke(skill);

        void FixedUpdate() {
            for (int i = timedBuffs.Count - 1; i >= 0; i--) {
                var timed = timedBuffs[i];
                timed.time -= Time.fixedDeltaTime;
                timedBuffs[i] = timed;
                if (timed.time > 0) continue;
                timedBuffs.RemoveAt(i);
                RemoveBuff(timed.buff);
            }
        }
    }

    public class GenericSkill : MonoBehaviour {
        public int stock = 1;

        public bool ExecuteIfReady() {
            if (stock <= 0) return false;
            stock--;
            GetComponent<CharacterBody>().OnSkillActivated(this);
            return true;
        }
    }

    public class EquipmentSlot : MonoBehaviour {
        public bool ExecuteIfReady() {
            if (GetComponent<CharacterBody>().inventory.equipmentCharges <= 0) return false;
            var location = new EquipmentLocation();
            OnEquipmentExecuted(ref location, EquipmentIndex.None);
            return true;
        }

        // Spends the charge through one plain call, which IL hooks can find. Never inlined, so an
        // IL edit to it takes effect.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnEquipmentExecuted(ref EquipmentLocation location, EquipmentIndex equipmentIndex) =>
            GetComponent<CharacterBody>().inventory.DeductEquipmentCharges(1);
    }

    public class CharacterMotor : MonoBehaviour {
        public struct HitGroundInfo {
            public Vector3 velocity;
        }
    }

    public class GlobalEventManager : MonoBehaviour {
        public static GlobalEventManager instance;
        void Awake() => instance = this;

        public void OnCharacterHitGroundServer(CharacterBody characterBody, CharacterMotor.HitGroundInfo hitGroundInfo) =>
            On.RoR2.GlobalEventManager.Chain(HitGround)(this, characterBody, hitGroundInfo);

        // The game's own landing handling (fall damage) is left out of the stand-in.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void HitGround(GlobalEventManager self, CharacterBody characterBody, CharacterMotor.HitGroundInfo hitGroundInfo) { }
    }

    public class CharacterModel : MonoBehaviour {
        public readonly List<Material> currentOverlays = new();
        public CharacterBody body => GetComponent<CharacterBody>();

        public void UpdateOverlays() => On.RoR2.CharacterModel.Chain(ClearOverlays)(this);
        // The game's own overlays (shields, elites) are left out of the stand-in.
        static void ClearOverlays(CharacterModel self) => self.currentOverlays.Clear();
        void LateUpdate() => UpdateOverlays();
    }
}

namespace RoR2.Skills {
    public class SkillDef : ScriptableObject { }
    public class SkillFamily : ScriptableObject { }
}

namespace RoR2.UI {
    public class HUD : MonoBehaviour { }
}

namespace RoR2.ExpansionManagement {
    public class ExpansionDef : ScriptableObject { }
}

namespace RoR2.ContentManagement {
    public interface IContentPackProvider {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public class LoadStaticContentAsyncArgs {
        public float progress;
        public void ReportProgress(float progress) => this.progress = progress;
    }

    public class GetContentPackAsyncArgs : LoadStaticContentAsyncArgs {
        public ContentPack output = new();
    }

    public class FinalizeAsyncArgs : LoadStaticContentAsyncArgs { }

    public class NamedAssetCollection<T> : List<T> {
        public void Add(T[] assets) => AddRange(assets);
    }

    public class ContentPack {
        public string identifier;
        public NamedAssetCollection<GameObject> bodyPrefabs = new(), masterPrefabs = new(), projectilePrefabs = new();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new();
        public NamedAssetCollection<UnlockableDef> unlockableDefs = new();
        public NamedAssetCollection<Skills.SkillDef> skillDefs = new();
        public NamedAssetCollection<Skills.SkillFamily> skillFamilies = new();
        public NamedAssetCollection<Type> entityStateTypes = new();
        public NamedAssetCollection<ItemDef> itemDefs = new();
        public NamedAssetCollection<BuffDef> buffDefs = new();
        public NamedAssetCollection<EffectDef> effectDefs = new();
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new();

        public static void Copy(ContentPack src, ContentPack dest) {
            dest.identifier = src.identifier;
            foreach (var field in typeof(ContentPack).GetFields().Where(f => typeof(IList).IsAssignableFrom(f.FieldType)))
                foreach (var asset in (IList)field.GetValue(src)) ((IList)field.GetValue(dest)).Add(asset);
        }
    }

    public static class ContentManager {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;

        public static ItemDef[] itemDefs = { };
        public static BuffDef[] buffDefs = { };
        public static EffectDef[] effectDefs = { };

        /// <summary>Runs every provider's three steps in turn, then numbers the items and buffs.</summary>
        internal static void LoadContent() {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            var packs = new List<ContentPack>();
            foreach (var provider in providers) {
                var args = new GetContentPackAsyncArgs();
                Run(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
                Run(provider.GenerateContentPackAsync(args));
                packs.Add(args.output);
            }
            foreach (var provider in providers) Run(provider.FinalizeAsync(new FinalizeAsyncArgs()));

            itemDefs = packs.SelectMany(p => p.itemDefs).ToArray();
            for (int i = 0; i < itemDefs.Length; i++) itemDefs[i].itemIndex = (ItemIndex)i;
            buffDefs = packs.SelectMany(p => p.buffDefs).ToArray();
            for (int i = 0; i < buffDefs.Length; i++) buffDefs[i].buffIndex = (BuffIndex)i;
            effectDefs = packs.SelectMany(p => p.effectDefs).ToArray();
        }

        static void Run(IEnumerator routine) {
            while (routine.MoveNext())
                if (routine.Current is IEnumerator inner) Run(inner);
        }
    }
}
