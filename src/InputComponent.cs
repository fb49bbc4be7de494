/*
 * MonoBehaviour wrapper for authoring InputData component data on a GameObject.
 */
using ElroMex;
using Unity.Entities;

public class InputComponent : ComponentDataWrapper<InputData>
{
}
