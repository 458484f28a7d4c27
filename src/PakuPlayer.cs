using UnityEngine;
using DG.Tweening;

public class PakuPlayer : MonoBehaviour
{
    private Rigidbody rb;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        // Starts moving at one unit per second along -x.
        rb.velocity = Vector3.left;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            // Each press adds one blendable tween, whatever the frame rate; tweens of quick
            // presses sum with each other.
            transform.DOBlendableMoveBy(Vector3.left * 0.1f, 0.3f);
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            transform.DOBlendableMoveBy(-Vector3.forward * 0.1f, 0.3f);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            transform.DOBlendableMoveBy(Vector3.forward * 0.1f, 0.3f);
        }
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // GetKeyDown gives one impulse per press, not per frame.
            rb.AddForce(Vector3.up * 10f, ForceMode.Impulse);
        }
    }
}
