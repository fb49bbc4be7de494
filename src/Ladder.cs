/*
 * Keeps a 2D ladder's trigger height and the platform child under it in step with Height when
 * edited, and tells characters when their non-trigger collider enters or leaves the trigger. A
 * dictionary keyed by collider pairs each enter with one exit, so a character gets LadderExit only
 * after a recorded LadderEnter, and draws the ladder's boxes as gizmos.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ladder : MonoBehaviour
{
    public float Height;

    void OnValidate() {
        var trigger = GetComponent<BoxCollider2D>();
        if (trigger) {
            var triggerSize = trigger.size;
            triggerSize.y = Height;
            trigger.size = triggerSize;
        }

        var child = transform.GetChild(0);
        if (child != null) {
            var platform = child.GetComponent<BoxCollider2D>();
            // Puts the platform's top edge at the trigger's bottom edge, -Height/2: Height 4 with
            // platform height 0.5 gives y = -2.25.
            if (platform != null)
                child.localPosition = new Vector3(0, -(Height + platform.size.y) / 2, 0);
        }
    }

    void OnTriggerEnter2D (Collider2D other) {
        if (other.isTrigger)
            return;
        var character = other.GetComponentInChildren<ElroMex.Character>();
        if (character == null)
            return;
        // A collider already recorded is ignored, so LadderEnter is not sent twice without an exit
        // between.
        if (lookup.ContainsKey(other))
            return;
        lookup.Add(other, character);
        character.LadderEnter (transform.position.x);
    }

    void OnTriggerExit2D (Collider2D other) {
        if (other.isTrigger)
            return;
        ElroMex.Character character = null;
        if (!lookup.TryGetValue(other, out character))
            return;
        character.LadderExit ();
        lookup.Remove (other);
    }

    void OnDrawGizmos () {
        var cubes = GetComponentsInChildren<BoxCollider2D> ();
        Gizmos.color = new Color (1f, 0.6f, 0f, 0.25f);
        for (var i = 0; i < cubes.Length; ++i) {
            Gizmos.DrawCube (cubes [i].transform.position, cubes [i].size);
        }
    }
    private Dictionary<Collider2D, ElroMex.Character> lookup = new Dictionary<Collider2D, ElroMex.Character> (4);

}
