/*
 * Kills any object tagged as collectable that enters its 2D trigger, then reports the loss to the
 * level stored by initLevel. initLevel must therefore run before any trigger fires.
 */
using UnityEngine;

public class DeathArea : MonoBehaviour
{
    protected ChopperLevel level;

    public void initLevel(ChopperLevel level)
    {
        this.level = level;
    }

    void OnTriggerEnter2D(Collider2D collid)
    {
        Debug.Log("Collided : " + collid.gameObject.name);
        if (collid.gameObject.tag == "collectable")
        {
            Debug.Log("HAS COLLECTABLE DEAD!");
            Victim victim = collid.gameObject.GetComponent<Victim>();
            victim.handleDied();
            level.handleLostVictim();
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
