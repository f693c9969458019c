// Engine stand-in (not Unity's code): Instantiate: the hierarchy cloned, its serialized fields
// copied, and references inside the original pointing into the clone.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serialization.CopyFields(original, copy, o => o, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            World.s_building++;
            GameObject clone;
            try
            {
                clone = CloneBranch(source, map);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component && !(pair.Key is Transform))
                        Serialization.CopyFields(pair.Key, pair.Value, o => o != null && map.TryGetValue(o, out Object c) ? c : o, 0);
                Transform t = clone.transform;
                Vector3 worldPos = source.transform.position;
                Quaternion worldRot = source.transform.rotation;
                if (parent != null) t.SetParent(parent, false);
                if (position.HasValue)
                {
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent == null || worldSpace)
                {
                    t.position = worldPos;
                    t.rotation = worldRot;
                }
            }
            finally
            {
                World.s_building--;
            }
            if (clone.activeInHierarchy) World.ActivateBranch(clone);
            return map[original];
        }

        static GameObject CloneBranch(GameObject source, Dictionary<Object, Object> map)
        {
            Type[] transformType = { source.transform.GetType() };
            GameObject clone = new GameObject(source.name, transformType);
            map[source] = clone;
            clone.layer = source.layer;
            clone.tag = source.tag;
            if (!source.activeSelf) clone.SetActive(false);
            Transform st = source.transform, ct = clone.transform;
            Serialization.CopyFields(st, ct, o => o, 0);
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            map[st] = ct;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = clone;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                clone.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_children.ToArray())
                CloneBranch(child.gameObject, map).transform.SetParent(ct, false);
            return clone;
        }
    }
}
