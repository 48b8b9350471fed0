using UnityEngine;

public class LineCollisionDetection : MonoBehaviour                        //When you fire, we'll aim at this point
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Only objects whose names begin with different letters are treated as a hit; the branch
        // has no action yet.
        if (this.name[0] != other.name[0])     //First char tells us  - "A" for upper, "B" for lower
        {
        }
    }
}
