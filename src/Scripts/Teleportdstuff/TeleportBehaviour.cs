using UnityEngine;
using System.Collections;

public class TeleportBehaviour : MonoBehaviour {
	
	public Transform targetLocation;
	
    private LineRenderer lineRenderer;
    private GameObject teleportLine;
    private GameObject playerGameObject = null;
    private SfxHandler sfx = null;
    private GameObject rocketMesh = null;
    private GameControllerBehaviour gameControllerBehaviour = null;
	
    /// <summary>
    /// Static, so all teleporters share one flag: while one teleport runs, every other teleporter
    /// ignores triggers.
    /// </summary>
    private static bool isTeleporting = false;
    
    void Start() {
		// A static keeps its value across scene loads, so it is reset here to stop a flag left set
		// earlier from blocking teleports.
		isTeleporting = false;
    }

    void OnTriggerEnter(Collider otherCollider) {
        if (isTeleporting) {
            return;
        }
        // The line object is created on any trigger, even one from a non-player collider.
        if (teleportLine == null) {
            teleportLine = (GameObject) Instantiate(getController().phaserPrefab);
            lineRenderer = teleportLine.GetComponent<LineRenderer>();
        }
        if (FinishLineBehaviour.isPlayer(otherCollider)) {
            isTeleporting = true;
            if (sfx == null) {
                sfx = SfxHandler.getInstance();
            }
            sfx.playSound(sfx.teleporting.clip, sfx.teleporting.volume);
            if (playerGameObject == null) {
                playerGameObject = GameObject.FindGameObjectWithTag("Player");
            }
            StartCoroutine(teleportEffect(playerGameObject));
        }
    }

    /// <summary>
    /// Every exit path must clear isTeleporting, otherwise all teleporters stay disabled.
    /// </summary>
    private IEnumerator teleportEffect(GameObject player) {
        Vector3 originalPosition = player.rigidbody.position;
        Quaternion originalRotation = player.rigidbody.rotation;
        Vector3 originalVelocity = player.rigidbody.velocity;
        Vector3 originalAngularVelocity = player.rigidbody.angularVelocity;
        if (rocketMesh == null) {
            rocketMesh = GameObject.Find("Mesh_Rocket");
            if (rocketMesh == null) {
                Debug.Log("didn't find rocket mesh anymore, exiting");
                isTeleporting = false;
                yield break;
            }
        }
        // Works on a copy with a fadeable shader so alpha changes show; the original material is
        // put back at the end.
        Material newMaterial = new Material(rocketMesh.renderer.material);
        newMaterial.shader = Shader.Find("Unlit/Unlit_Fadeable");
        Material originalMaterial = rocketMesh.renderer.material;
        rocketMesh.renderer.material = newMaterial;
        Color originalColor = rocketMesh.renderer.material.color;
        // Alpha goes 1, 0.8, 0.6, 0.4, 0.2, five steps of 0.01 s.
        for (float alpha = 1; alpha > 0.1f; alpha -= 0.2f) {
            rocketMesh.renderer.material.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
            yield return new WaitForSeconds(0.01f);
            // object can be destroyed by finishline
            if (rocketMesh == null) {
                Debug.Log("rocketMesh became null!");
                isTeleporting = false;
                yield break;
            }
        }
        //destroy rocket physics
        player.rigidbody.isKinematic = false;
        player.rigidbody.velocity = new Vector3(0, 0, 0);
        player.rigidbody.isKinematic = true;
        //draw line
        if (lineRenderer == null) {
            teleportLine = (GameObject)Instantiate(getController().phaserPrefab);
            lineRenderer = teleportLine.GetComponent<LineRenderer>();
        }
        lineRenderer.enabled = true;
        lineRenderer.SetPosition(0, originalPosition);
        Vector3 midwayPoint = (targetLocation.transform.position + originalPosition)/2;
        // The path bends through a midpoint set to z = -50, so the ship arcs out of the track
        // plane instead of moving straight.
        midwayPoint.z = -50;
        // The first half of t lerps toward the midpoint and the second half on to the target, e.g.
        // t = 0.6 is 0.2 of the way from midpoint to target.
        for (float t = 0f; t <= 1f; t += 0.2f) {
            lineRenderer.SetPosition(1, Vector3.Lerp(originalPosition, targetLocation.transform.position, t));
            yield return new WaitForSeconds(0.01f);
            // make sure you didn't get destroyed by any means (especially Finishline-behaviour)
            if (player == null || lineRenderer == null) {
                isTeleporting = false;
                yield break;
            }
            if (t <= 0.5f) {
                player.rigidbody.MovePosition(Vector3.Lerp(originalPosition, midwayPoint, t*2));
            } else {
                player.rigidbody.MovePosition(Vector3.Lerp(midwayPoint, targetLocation.transform.position, t*2 - 1));
            }
        }
        // Restores physics with the original velocity, spin and rotation so the ship keeps its
        // speed after arriving.
        player.rigidbody.MovePosition(targetLocation.transform.position);
        player.rigidbody.isKinematic = false;
        player.rigidbody.velocity = originalVelocity;
        player.rigidbody.position = targetLocation.transform.position;
        player.rigidbody.angularVelocity = originalAngularVelocity;
        player.rigidbody.rotation = originalRotation;
        lineRenderer.enabled = false;
        // Fades back in from 0.1 in 0.04 steps, about 23 steps of 0.02 s, roughly 0.46 s.
        for (float alpha = 0.1f; alpha < 1; alpha += 0.04f) {
            rocketMesh.renderer.material.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
            yield return new WaitForSeconds(0.02f);
            // in case destroyed in between
            if (rocketMesh == null) {
                Debug.Log("rocketMesh became null!");
                isTeleporting = false;
                yield break;
            }
        }
        rocketMesh.renderer.material.color = originalColor;
        rocketMesh.renderer.material = originalMaterial;
        isTeleporting = false;
    }

    private GameControllerBehaviour getController() {
        return FindableGameObjectBehaviour<GameControllerBehaviour>.getInstance();
    }
}
