using UnityEngine;

public class test : MonoBehaviour {

    public Transform targ;
    UnityEngine.NavMeshAgent nv;
	// Use this for initialization
	void Start () {
        nv = GetComponent<UnityEngine.NavMeshAgent>();
	}

	// Update is called once per frame
	void Update () {

        // Chases the target every frame; targ must be assigned, or this throws.
        nv.destination = targ.position;
	}
}
