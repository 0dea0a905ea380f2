/*
 * Colours the rocket by its current target: blue material for a team-1 player target, orange for a
 * team-2 target. It starts neutral and keeps its last colour when the target is null, not a
 * PlayerObject, or on team 0.
 */
using UnityEngine;

public class RocketTeamManager : MonoBehaviour
{
    public int team;
    public GameObject targetObject;
    public Renderer rocketRenderer;

    Material neutral;
    Material orange;
    Material blue;


    // Start is called before the first frame update
    void Start()
    {
        rocketRenderer = GetComponent<Renderer>();

        // Resources.Load returns null for a missing path, and the as cast keeps it null.
        neutral = Resources.Load("Materials/RocketNeutral") as Material;
        orange = Resources.Load("Materials/RocketOrange") as Material;
        blue = Resources.Load("Materials/RocketBlue") as Material;

        rocketRenderer.material = neutral;
    }

    void FixedUpdate()
    {
        if (GetComponent<RocketController>().targetGameObject != null)
        {
            targetObject = GetComponent<RocketController>().targetGameObject;

            if (targetObject.CompareTag("PlayerObject"))
            {
                if (targetObject.GetComponent<IndividualTeamManager>().team != 0)
                {
                    if (targetObject.GetComponent<IndividualTeamManager>().team == 1)
                    {
                        rocketRenderer.material = blue;
                    }
                    else if (targetObject.GetComponent<IndividualTeamManager>().team == 2)
                    {
                        rocketRenderer.material = orange;
                    }
                }
            }
        }

      
    }
}
