using Selririx.Framework;
using UnityEngine;


namespace Selririx.Moefan.Managers
{
    /// <summary>
    /// Wraps Resources.Load so that a missing asset throws instead of returning null.
    /// </summary>
    public class ResourceManager : ApplicationSelririxMonoBehaviour<ResourceManager>
    {

        #region Unity メソッド

        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
        }

        #endregion

        /// <summary>
        /// リソースをロードします。
        /// ロードに失敗歳程場合は MissingReferenceException をスローします。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public T Load<T>(string path) where T : Object
        {
            // This behaves the same as LoadCore.
            return LoadCore<T>(path);
        }

        /// <summary>
        /// リソースをロードします。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="path"></param>
        /// <returns></returns>
        public T LoadCore<T>(string path) where T : Object
        {
            T result = Resources.Load<T>(path);
            if (result == null)
            {
                // A missing asset throws MissingReferenceException here.
                throw new MissingReferenceException("Resource Not Found: " + path);
            }
            return result;
        }

        public bool Exists<T>(string path) where T : Object
        {
            // This loads the asset just to test for it, so checking and then loading reads it
            // twice.
            T result = Resources.Load<T>(path);
            if (result == null)
            {
                return false;
            }
            return true;
        }
    }
}
