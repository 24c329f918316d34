/*
 * Shows the terminal's text meshes only while Alice is within activationDistance of it.
 */
using UnityEngine;

public class LogTerminal : MonoBehaviour {
    public GameObject alice;
    public GameObject textObject;
    public float activationDistance = 50.0f;

    protected MeshRenderer[] textMeshRenderers;

    protected void Start() {
        alice = GameObject.Find("Alice");

        Transform textTransform = transform.Find("Text");
        textMeshRenderers = textTransform.GetComponentsInChildren<MeshRenderer>();
    }

    protected void Update() {
        foreach (MeshRenderer meshRenderer in textMeshRenderers) {
            // The check is redone every frame, so the text hides again as she walks away.
            meshRenderer.enabled = (alice.transform.position - transform.position).magnitude <= activationDistance;
        }
    }
}
