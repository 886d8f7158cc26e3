/*
 * Acts as the plugin's content pack provider. Other code fills the static lists during startup,
 * and Init registers this instance with the game's ContentManager. When the game loads content,
 * the lists are copied into a ContentPack, which is then handed back to the game. The lists are
 * shared static state, while the pack itself belongs to the instance.
 */
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LanteVik {

    class ContentPacks : IContentPackProvider {

        /// <summary>
        /// Reuses the plugin GUID, so the pack is identified by the plugin.
        /// </summary>
        public string identifier => LanteVik.PluginGUID;

        internal ContentPack contentPack = new ContentPack();

        public static List<GameObject> bodyPrefabs = new List<GameObject>();

        public static List<GameObject> masterPrefabs = new List<GameObject>();

        public static List<GameObject> projectilePrefabs = new List<GameObject>();

        public static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();

        public static List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();

        public static List<SkillFamily> skillFamilies = new List<SkillFamily>();

        public static List<SkillDef> skillDefs = new List<SkillDef>();

        public static List<Type> entityStates = new List<Type>();

        public static List<BuffDef> buffDefs = new List<BuffDef>();

        public static List<EffectDef> effectDefs = new List<EffectDef>();

        public static List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();

        public void Init() {
            // The handler adds this same instance each time the game collects providers, and the
            // event subscription keeps the instance alive.
            ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;
        }

        private void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider) {
            addContentPackProvider(this);
        }

        /// <summary>
        /// Takes a snapshot with ToArray at load time; entries added to the static lists after this
        /// runs are not part of the pack.
        /// </summary>
        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args) {
            this.contentPack.identifier = identifier;
            this.contentPack.bodyPrefabs.Add(bodyPrefabs.ToArray());
            this.contentPack.masterPrefabs.Add(masterPrefabs.ToArray());
            this.contentPack.projectilePrefabs.Add(projectilePrefabs.ToArray());
            this.contentPack.survivorDefs.Add(survivorDefs.ToArray());
            this.contentPack.unlockableDefs.Add(unlockableDefs.ToArray());
            this.contentPack.skillDefs.Add(skillDefs.ToArray());
            this.contentPack.skillFamilies.Add(skillFamilies.ToArray());
            this.contentPack.entityStateTypes.Add(entityStates.ToArray());
            this.contentPack.buffDefs.Add(buffDefs.ToArray());
            this.contentPack.effectDefs.Add(effectDefs.ToArray());
            this.contentPack.networkSoundEventDefs.Add(networkSoundEventDefs.ToArray());

            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args) {
            // Copies the prepared pack into the output the game supplies, so
            // LoadStaticContentAsync must have filled contentPack first.
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        /// <summary>
        /// There is nothing to finalize; this only reports completion.
        /// </summary>
        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args) {
            args.ReportProgress(1f);
            yield break;
        }
    }

}
