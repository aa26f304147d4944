/*
 * Builds an obstacle's visual both at runtime and in the editor. On Awake it clears all child
 * objects and instantiates the obstacleObject prefab as a child. It then starts the prefab's "Bob"
 * animation at a random point and swaps in a mesh and material from the current level data held by
 * The.generateTrack. GetMesh chooses that mesh by matching the clone's lowercase name. In play
 * mode, a non-kinematic Rigidbody found under this object is added to the parent TrackScript's
 * endPoints list.
 */
using System;
using UnityEngine;

[ExecuteInEditMode()]
public class Obstacle : MonoBehaviour
{
    public GameObject obstacleObject;
    private GameObject createdObject;
    private Rigidbody body;
    private TrackScript parentTrack;

    [HideInInspector()]
    public float pushForce = 50f;
    public enum pushDir { left, right, defaultDir }
    public pushDir dir = pushDir.defaultDir;

    private void Awake()
    {

        // Because of ExecuteInEditMode, Awake also runs in the editor, so existing children are
        // destroyed first; otherwise each run would add another copy of the prefab.
        foreach (Transform child in transform)
        {
            DestroyImmediate(child.gameObject);
        }


        if (createdObject == null)
        {
            createdObject = Instantiate(obstacleObject, transform);
            createdObject.transform.localPosition = Vector3.zero;
            Animator animator = createdObject.GetComponent<Animator>();
            if (animator)
            {
                // A random normalized start time means obstacles placed side by side do not bob in
                // step.
                animator.Play("Bob", 0, UnityEngine.Random.value);
            }

            // Any exception from a missing component or missing level data is caught and logged,
            // leaving whatever mesh and material the prefab already had.
            try
            {
                var nextMesh = GetMesh();
                if (nextMesh != null)
                {
                    createdObject.GetComponentInChildren<MeshFilter>().mesh = nextMesh;
                }

                createdObject.GetComponentInChildren<MeshRenderer>().material = The.generateTrack.currentlevel.obstacleMaterial;

            }
            catch
            {
                Debug.Log("Counldnt find obstacle object");
            }



        }

        if (Application.isPlaying)
        {
            body = GetComponentInChildren<Rigidbody>();
            // Kinematic bodies are dropped, so only a body moved by physics is registered as an
            // end point.
            if (body && body.isKinematic)
            {
                body = null;
            }

            if (body)
            {
                parentTrack = transform.GetComponentInParent<TrackScript>();
                if (parentTrack)
                {
                    parentTrack.endPoints.Add(body.transform);
                }
            }
        }

    }

    Mesh GetMesh()
    {
        // Instantiate names the clone after the prefab with a "(Clone)" suffix, so a substring
        // test on the lowered name identifies which prefab it came from. No match, or any
        // exception, returns null, and the caller then keeps the prefab's own mesh.
        try
        {
            if (createdObject.name.ToLower().Contains("big bouy 2"))
            {
                return The.generateTrack.currentlevel.barrel;
            }
            else if (createdObject.name.ToLower().Contains("big buoy 1"))
            {
                return The.generateTrack.currentlevel.bigBouy;
            }
            else if (createdObject.name.ToLower().Contains("candy buoy"))
            {
                return The.generateTrack.currentlevel.pole;
            }
            else if (createdObject.name.ToLower().Contains("net trap"))
            {
                return The.generateTrack.currentlevel.net;
            }
            else if (createdObject.name.ToLower().Contains("small bouy 1"))
            {
                return The.generateTrack.currentlevel.smallTriangleBouy;
            }
            else if (createdObject.name.ToLower().Contains("small bouy 2"))
            {
                return The.generateTrack.currentlevel.smallRoundBouy;
            }

            return null;

        }
        catch
        {
            return null;
        }



    }

    private void Update()
    {
        if (Application.isPlaying && createdObject)
        {
        }
    }
}
