// Stands in for the name Unity.Mathematics.Random, as a namespace only: a type of that name would make
// Random.Range ambiguous in files importing both UnityEngine and Unity.Mathematics, while the alias
// `using Random = Unity.Mathematics.Random;` still needs the name to exist.
namespace Unity.Mathematics.Random
{
    internal static class _ { }
}
