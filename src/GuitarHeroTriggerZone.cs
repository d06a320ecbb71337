using UnityEngine;

/// <summary>
/// One per column per player; holds the single note currently overlapping it.
/// </summary>
public class GuitarHeroTriggerZone : MonoBehaviour
{
    public bool objectInZone = false;
    public bool objectPassedZone = false;

    private GuitarHeroFallingObject fallingObject;

    [SerializeField] private bool isPlayerOne;
    public bool isBeingDestroyed = false;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // A newer note replaces the reference, so only the last note that entered can be hit.
        fallingObject = collision.gameObject.GetComponent<GuitarHeroFallingObject>();
        objectInZone = true;
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        // Only the note the zone holds counts: one destroyed by a hit, or an older one that a newer
        // note replaced, leaves without costing health.
        if(fallingObject == null || fallingObject.isBeingDestroyed || collision.gameObject != fallingObject.gameObject)
        {
            return;
        }
        objectInZone = false;
        if(isPlayerOne)
        {
            GuitarHeroManager.Instance.ReducePlayerOneHealth();
        }
        else
        {
            GuitarHeroManager.Instance.ReducePlayerTwoHealth();
        }
        // A missed note is removed as soon as it exits, so it counts only once.
        DestroyFallingObject();
    }

    public GuitarHeroFallingObject GetInZoneFallingObject()
    {
        return fallingObject;
    }

    public void DestroyFallingObject()
    {
        if (isBeingDestroyed || fallingObject == null)
        {
            return;
        }
        // Flag set before Destroy because Destroy is deferred and OnTriggerExit2D may still fire
        // for this object.
        fallingObject.isBeingDestroyed = true;
        Destroy(fallingObject.gameObject);
        fallingObject = null;
        objectInZone = false;
    }
}
