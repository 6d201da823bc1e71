/*
 * Deletes a placed model as an undoable command. The constructor records the object's transform
 * and pose. Excute finds the manager's entry for that object before deleting it, and Undo rebuilds
 * the model from that entry's config.
 */
using System.Collections.Generic;
using UnityEngine;
using VELDERA;

namespace RenveRel { 
public class DeleteCommandSetting : IBackableCommand
{
    public LayoutInterface layoutInterface;
    public VirtualObject m_VirtualObject;
    public Transform m_Transform;
    public Vector3 m_position;
    public Quaternion m_rotation;
    public Vector3 m_scale;
    public List<VirtualObject> virtualObjects;
    public DeleteCommandSetting(LayoutInterface layoutInterface, GameObject m_gameObject)
    {
        this.layoutInterface = layoutInterface;
        m_Transform = m_gameObject.transform;
        // The pose is read only here, so every Undo restores this pose, even after later redos.
        m_position = m_gameObject.transform.position;
        m_rotation = m_gameObject.transform.rotation;
        m_scale = m_gameObject.transform.localScale;
    }

        public void Excute()
        {
        virtualObjects = VirtualObjectManger.Instance.GetVirtualObjects();
        // Walking down to index 0 lets the last assignment win, so with duplicates the
        // lowest-index match is kept.
        for(int i =virtualObjects.Count-1; i >= 0; i--)
        {
            if (virtualObjects[i].gameObject == m_Transform.gameObject)
            {
                m_VirtualObject = virtualObjects[i];
            }
        }
        layoutInterface.DeleteVirtualObject(m_Transform.gameObject);
    }

        public void Undo()
        {
            layoutInterface.AddVirtualObject(m_VirtualObject.config, (go) =>
            {
                // Reuses the deleted entry, so the add command that made it still finds its model.
                VirtualObject vo = m_VirtualObject;
                vo.gameObject = go;
                go.transform.parent = GameObject.Find("Root").transform;
                if (m_VirtualObject.config.modelType != ModelType.UnityAB)
                {
                    VirtualObjectManger.Instance.AddBoxCollider(go);
                }                                
                go.transform.position = m_position;
                go.transform.rotation = m_rotation;
                go.transform.localScale = m_scale;
                // The entry goes back into the list captured by Excute, so Undo needs Excute to
                // have run first.
                virtualObjects.Add(vo);
                // Pointing at the new transform lets a redo, which re-runs Excute, find and delete
                // the rebuilt model.
                m_Transform = go.transform;
            });
        }
    }
}
