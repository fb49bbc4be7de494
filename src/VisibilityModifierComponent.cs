using ElroMex;
using Unity.Entities;

/// <summary>
/// Lets VisibilityModifierData be attached to a GameObject (a light, a torch) as a component.
/// </summary>
public class VisibilityModifierComponent : ComponentDataWrapper<VisibilityModifierData> { }
