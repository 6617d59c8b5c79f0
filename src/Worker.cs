/*
 * Animates a construction worker that switches between working at one side of its building and
 * walking to the other side. Start takes the building from the grandparent object. It keeps a
 * hammer worker visible only on the first building, and a shovel worker only on the second, in the
 * list of buildings being built, upgraded or demolished. Update then moves between a timed Working
 * state and a Walking state that ends at the opposite edge.
 */
using System.Collections.Generic;
using UnityEngine;

public class Worker : MonoBehaviour {
    public enum States {
        Working,
        Walking
    }

    public enum Types {
        Hammer,
        Shovel
    }

    public Types Type;

    private States State;

    private MultiplayerBuilding Building;

    private float NextAction;
    private float Speed;

    private Animator Anim;

    // Use this for initialization
    void Start () {
        Building = transform.parent.parent.GetComponent<MultiplayerBuilding>();

        List<MultiplayerBuilding> underConstruction = CampManager.Instance.GetBuildingsWithStates(new BuildingItem.status[] { BuildingItem.status.Building, BuildingItem.status.Upgrading, BuildingItem.status.Demolishing });

        if(Type == Types.Hammer) {
            gameObject.SetActive(underConstruction.IndexOf(Building) == 0);
        }else if (Type == Types.Shovel) {
            gameObject.SetActive(underConstruction.IndexOf(Building) == 1);
        }		

        Anim = Helper.FindInChild(transform, "Sprite").GetComponent<Animator>();

        // Each working spell lasts a random 3 to 8 seconds.
        Work(3f + UnityEngine.Random.value * 5f);
    }
	
	// Update is called once per frame
	void Update () {
		if(State == States.Walking) {
            transform.Translate(new Vector3(Speed * Time.deltaTime, 0f, 0f));

            // Walking ends only at the edge the worker is heading for: moving left stops at the
            // left point, and moving right stops at the right point.
            if (Speed < 0f && transform.position.x <= Building.GetLeft().x) {
                Work(3f + UnityEngine.Random.value * 5f);
            } else if (Speed > 0f && transform.position.x >= Building.GetRight().x) {
                Work(3f + UnityEngine.Random.value * 5f);
            }
        }

        if (State == States.Working) {
            NextAction -= Time.deltaTime;

            if(NextAction <= 0f) {
                Walk();
            }
        }	
	}

    void Work(float time) {
        State = States.Working;

        Anim.Play("Work");

        // The side is judged against the building's center, so the worker snaps onto the nearer
        // edge point, and its x scale flips by side.
        if (IsOnLeftOfBuilding()) {
            transform.position = Building.GetLeft();
            transform.localScale = new Vector3(-1f, 1f, 1f);
        } else {
            transform.position = Building.GetRight();
            transform.localScale = new Vector3(1f, 1f, 1f);
        }

        NextAction = time;
    }

    void Walk() {
        State = States.Walking;

        Anim.Play("Walk");

        // A worker on the left walks right at one unit per second, and a worker on the right walks
        // left.
        if (IsOnLeftOfBuilding()) {
            Speed = 1f;
        } else {
            Speed = -1f;
        }
    }

    bool IsOnLeftOfBuilding(){
        return transform.position.x < Building.GetCenter().x;
    }
}
