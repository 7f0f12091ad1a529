// Rewritten from its callers: the game's base MonoBehaviour with the helpers its subclasses call.
using System;
using UnityEngine;

namespace Selririx.Framework
{
	public class SelririxMonoBehaviour : MonoBehaviour
	{
		public RectTransform rectTransform
		{
			get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
		}

		public new Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		// The copy keeps the prefab's local position, rotation and scale under this object.
		public GameObject InstantiateAsChild(GameObject prefab)
		{
			var go = (GameObject)Instantiate(prefab);
			go.transform.SetParent(transform, false);
			return go;
		}

		// The copy is placed at the given world position and rotation, then parented without moving.
		public GameObject InstantiateAsChild(GameObject prefab, Vector3 position, Quaternion rotation, bool destroyAwakeComponent = false)
		{
			var go = (GameObject)Instantiate(prefab, position, rotation);
			go.transform.SetParent(transform, true);
			return go;
		}

		public T GetComponentOrAddComponent<T>() where T : Component
		{
			var component = GetComponent<T>();
			return component != null ? component : gameObject.AddComponent<T>();
		}

		public void ForAllChildComponents<T>(Action<T> action) where T : Component
		{
			ForAllChildComponents<T>(gameObject, action);
		}

		public void ForAllChildComponents<T>(GameObject root, Action<T> action) where T : Component
		{
			foreach (var component in root.GetComponentsInChildren<T>(true)) {
				action(component);
			}
		}

		// index counts only the direct children that pass the filter.
		public void ForAllChildsWithIndex(Func<GameObject, bool> filter, Action<int, GameObject> action)
		{
			int index = 0;
			for (int i = 0; i < transform.childCount; i++) {
				var child = transform.GetChild(i).gameObject;
				if (filter(child)) {
					action(index++, child);
				}
			}
		}

		public Vector2 GetWorldSize()
		{
			var rect = rectTransform.rect;
			var scale = transform.lossyScale;
			return new Vector2(rect.width * scale.x, rect.height * scale.y);
		}

		public void SetLocalPositionX(float x)
		{
			var position = transform.localPosition;
			position.x = x;
			transform.localPosition = position;
		}

		public void SetPositionY(float y)
		{
			var position = transform.position;
			position.y = y;
			transform.position = position;
		}
	}
}
