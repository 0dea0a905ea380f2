/*
 * Marks a spawn point unavailable while a PlayerObject overlaps its trigger. An exit frees it at
 * once, and otherwise a 100-step countdown frees it. A player still inside then blocks it again on
 * the next stay.
 */
using UnityEngine;

public class SpawnColliderCheck : MonoBehaviour
{

    public bool available = true;
    int releaseCountdown;

    [SerializeField, Range(0, 2)]
    public int team;

    private void OnTriggerStay(Collider other)
    {
        if (available & other.gameObject.tag == "PlayerObject")
        {
            available = false;
            releaseCountdown = 100;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!available & other.gameObject.tag == "PlayerObject")
        {
            available = true;
        }
    }

    private void FixedUpdate()
    {
        if (releaseCountdown < 0)
        {
            available = true;
        }

        else
        {
            releaseCountdown -= 1;
        }
    }





}
