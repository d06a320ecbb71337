using UnityEngine;

public class GuitarHeroFallingObject : MonoBehaviour
{
    /// <summary>
    /// Not read anywhere in this class; the column a note belongs to comes from the prefab's array
    /// index in the manager, not from this value.
    /// </summary>
    [SerializeField] private objectType objType;

    private bool isInZone;
    public bool isBeingDestroyed = false;

    public bool GetIsInZone { get { return isInZone; } }

    private enum objectType
    {
        West = 0,
        East = 1,
        North = 2,
        South = 3
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // A note removes itself once the round ends, so leftover notes never carry into the next
        // round; it still translates this frame because Destroy takes effect at the end of the
        // frame.
        if (!GuitarHeroManager.Instance.guitarHeroActive)
        {
            Destroy(gameObject);
        }
        transform.Translate(Vector2.down * GuitarHeroManager.fallingSpeed * Time.deltaTime);
    }
}
