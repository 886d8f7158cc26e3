/*
 * Builds the visual assets for the self-destruct effect and loads the plugin's embedded asset
 * bundle. Init first makes a red-tinted copy of the game's energy-shield material. It then clones
 * the laser turbine bomb explosion into a new effect prefab, recolours and rescales its parts, and
 * registers that prefab as an EffectDef through Content. Finally it reads the bundle from the
 * assembly's resources. Other code reads the results from the public static fields once Init has
 * run.
 */
using R2API;
using RoR2;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using RoR2BepInExPack.GameAssetPathsBetter;

namespace LanteVik {
    public class Assets {

        /// <summary>
        /// Stays null when the embedded resource is not found.
        /// </summary>
        public static AssetBundle assetBundle;

        public static Material matSelfDestructOverlay;

        public static GameObject selfDestructExplosionPrefab;


        public static void Init() {
            CreateSelfDestructOverlay();
            CreateSelfDestructExplosion();

            GetAssetBundle();
        }

        private static void CreateSelfDestructOverlay() {
            // Wrapping the loaded asset in new Material gives a separate copy, so setting the
            // properties below leaves the game's own shield material unchanged.
            matSelfDestructOverlay = new Material(Addressables.LoadAssetAsync<Material>(RoR2_Base_Common.matEnergyShield_mat).WaitForCompletion());
            matSelfDestructOverlay.SetFloat("_OffsetAmount", 0.070f);
            matSelfDestructOverlay.SetColor("_TintColor", new Color(1, 0, 0, 1));
        }

        private static void CreateSelfDestructExplosion() {
            // Working on a clone leaves the base explosion prefab untouched for the game's own
            // use.
            selfDestructExplosionPrefab = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>(RoR2_Base_LaserTurbine.LaserTurbineBombExplosion_prefab).WaitForCompletion(), "SelfDestructExplosion", false);

            // Mage Ignite Particle
            Transform igniteSparkler = selfDestructExplosionPrefab.transform.Find("Sparklers/SubEmitter0");
            // Each renderer below gets a copy of its material before the ramp texture is swapped,
            // because editing the shared material directly would recolour every effect that uses
            // it.
            Material igniteSparklerMat = new Material(igniteSparkler.GetComponent<ParticleSystemRenderer>().sharedMaterial);
            igniteSparklerMat.SetTexture("_RemapTex", Addressables.LoadAssetAsync<Texture>(RoR2_Base_Common_ColorRamps.texRampMageFire_png).WaitForCompletion());
            igniteSparkler.GetComponent<ParticleSystemRenderer>().sharedMaterial = igniteSparklerMat;

            // Mage Ignite Particle
            Transform igniteFireball = selfDestructExplosionPrefab.transform.Find("Sparklers/Fireball");
            Material igniteFireballMaterial = new Material(igniteFireball.GetComponent<ParticleSystemRenderer>().sharedMaterial);
            igniteFireballMaterial.SetTexture("_RemapTex", Addressables.LoadAssetAsync<Texture>(RoR2_Base_Common_ColorRamps.texRampMageFire_png).WaitForCompletion());
            igniteFireball.GetComponent<ParticleSystemRenderer>().sharedMaterial = igniteFireballMaterial;

            // Mage Ignite Particle
            Transform igniteFlash = selfDestructExplosionPrefab.transform.Find("Sparklers/Flash");
            Material igniteFlashMaterial = new Material(igniteFlash.GetComponent<ParticleSystemRenderer>().sharedMaterial);
            igniteFlashMaterial.SetTexture("_RemapTex", Addressables.LoadAssetAsync<Texture>(RoR2_Base_Common_ColorRamps.texRampMageFire_png).WaitForCompletion());
            igniteFlash.GetComponent<ParticleSystemRenderer>().sharedMaterial = igniteFlashMaterial;

            Transform slashes = selfDestructExplosionPrefab.transform.Find("Slashes");
            // Slashes is a direct child of the root, so the loop further down multiplies this
            // scale again: 30 becomes 42 on each axis.
            slashes.transform.localScale = (Vector3.one * 30);
            ParticleSystem particleSystem = slashes.gameObject.GetComponent<ParticleSystem>();
            // MainModule is a struct view, and assigning loop through this copy still changes the
            // particle system.
            ParticleSystem.MainModule particleSystemMain = particleSystem.main;
            particleSystemMain.loop = false;

            Material slashesMaterial = new Material(slashes.GetComponent<ParticleSystemRenderer>().sharedMaterial);
            slashesMaterial.SetTexture("_RemapTex", Addressables.LoadAssetAsync<Texture>(RoR2_DLC2_Chef.texChefOilDecalRamp_png).WaitForCompletion());
            slashes.GetComponent<ParticleSystemRenderer>().sharedMaterial = slashesMaterial;

            GameObject overlapGhostObj = selfDestructExplosionPrefab.transform.Find("EvisOverlapProjectileGhost").gameObject;
            Object.Destroy(overlapGhostObj.GetComponent<DetachParticleOnDestroyAndEndEmission>());

            Transform pointLight = selfDestructExplosionPrefab.transform.Find("Point Light");
            pointLight.GetComponent<Light>().color = new Color(1, .16f, 0, 1);

            // GetComponentInChildren<Transform> returns the root's own Transform, and enumerating
            // a Transform yields only its direct children, so only the top-level parts are scaled
            // by 1.4; deeper parts grow along with their parents.
            foreach(Transform child in selfDestructExplosionPrefab.GetComponentInChildren<Transform>()) {
                child.transform.localScale *= 1.4f;
            }

            // The returned EffectDef is not kept; the def is only appended to
            // ContentPacks.effectDefs so it goes into the content pack.
            Content.CreateAndAddEffectDef(selfDestructExplosionPrefab);
        }

        private static void GetAssetBundle() {
            var execAssembly = Assembly.GetExecutingAssembly();
            // Looks up the bundle embedded in this assembly under the resource name shown; a
            // missing resource yields null, and the bundle field is then left unset.
            using (var assetStream = execAssembly.GetManifestResourceStream("LanteVik.lantevik")) {
                if (assetStream != null) {
                    assetBundle = AssetBundle.LoadFromStream(assetStream);
                }
            }
        }
    }
}
