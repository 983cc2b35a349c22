/*
 * Declares a post-deserialization hook and callback types for grenade and control-point events.
 */
using UnityEngine;
using System.Xml.Serialization;

public interface IFinalizeAfterSerialization
{
    void FinalizeAfterSerialization();
}
public delegate void GhostRecordEvent(GrenadeInfo info);
public delegate void SetControlPoint(ControlPoint cp);
