/*
 * Abstract base for area backgrounds. Initialize stores the area id and hides all direct children.
 * It then reads each texture named by the subclass from AreaResourceManager, keyed by the id and
 * the subclass's background type, and passes the name-to-texture map to OnLoaded before showing
 * the children again. LoadTextures offers the same reads as a coroutine, one texture per frame,
 * for subclasses that want it. Helpers assign a texture to an Image through a newly created
 * material.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Background
{
    public abstract class BackgroundController : SelririxMonoBehaviour
    {
        /// <summary>
        /// Every texture read uses this id, so Initialize sets it before loading.
        /// </summary>
        protected long id;

        protected abstract AreaResourceManager.BackgroundType GetBackgroundType();
        protected abstract List<string> LoadResourceTargets();
        protected abstract void OnLoaded(Dictionary<string, Texture> resources);

        protected virtual Image GetImage()
        {
            return GetComponentOrAddComponent<Image>();
        }

        public void Initialize(long id)
        {
            this.id = id;
            // Children stay hidden while the textures are read and OnLoaded runs, and are shown
            // again afterwards.
            ChangeAllObjects(false);

            this.Load();

            Show();
        }

        private void Load()
        {
            List<string> resources = LoadResourceTargets();
            Dictionary<string, Texture> loadedResources = new Dictionary<string, Texture>();
            foreach (string resource in resources)
            {
                Texture texture = ApplicationSelririxMonoBehaviour<AreaResourceManager>.Instance.ReadTexture(id, GetBackgroundType(), resource);
                // Dictionary.Add throws if LoadResourceTargets names the same resource twice.
                loadedResources.Add(resource, texture);
            }

            OnLoaded(loadedResources);
        }

        /// <summary>
        /// Fills the caller's dictionary, yielding a frame after each read, and calls
        /// onResourceLoaded once after the last read; a name already in the dictionary makes Add
        /// throw.
        /// </summary>
        protected IEnumerator LoadTextures(List<string> resources, Dictionary<string, Texture> completed, Action onResourceLoaded)
        {
            foreach (string resource in resources)
            {
                Texture texture = ApplicationSelririxMonoBehaviour<AreaResourceManager>.Instance.ReadTexture(id, GetBackgroundType(), resource);
                completed.Add(resource, texture);

                yield return new WaitForEndOfFrame();
            }

            onResourceLoaded();
        }

        public void Show()
        {
            ChangeAllObjects(true);
        }

        protected void SetImageByTexture(Image image, Texture texture)
        {
            // Uses the alpha-blended particle shader when no shader name is given.
            SetImageByTexture(image, texture, "Mobile/Particles/Alpha Blended");
        }

        protected void SetImageByTexture(Image image, Texture texture, string sharderName)
        {
            // Each call creates a new Material for the image; Shader.Find returns null if the
            // shader is not available at runtime.
            Material material = new Material(Shader.Find(sharderName));
            material.mainTexture = texture;
            image.material = material;
        }

        private void ChangeAllObjects(bool active)
        {
            // Only the direct children are toggled; this object itself stays active.
            foreach (Transform obj in gameObject.transform)
            {
                obj.gameObject.SetActive(active);
            }
        }
    }
}
