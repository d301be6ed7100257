/*
 * When a gib touches an object whose name contains "Floor", it looks up the nearest hex cell. If
 * the gib sits on a valid, obstacle-free combat cell close enough to that cell, it may drop a
 * floor blood decal, then fades out and destroys itself. Otherwise it is destroyed at once. Awake
 * only sets up the renderer and the layer before any collision.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Gibs : MonoBehaviour
{
    [SerializeField]
    private bool SpawnBlood = true;
    [SerializeField]
    private SpriteRenderer Image;
    
    [SerializeField]
    private bool LayerIsLocked;
    /// <summary>
    /// Time of the last decal from this gib; with the 0.1 s check below, a gib bouncing on the
    /// floor leaves at most one decal per tenth of a second.
    /// </summary>
    private float LastBloodSpawn = 0;

    public void Awake()
    {
        if (Image == null)
        {
            Image = GetComponent<SpriteRenderer>();
        }

        // Only unlocked root objects get a layer; the int Range excludes 3, so the suffix is 0, 1
        // or 2.
        if (LayerIsLocked == false && transform.parent == null)
        {
            gameObject.layer = LayerMask.NameToLayer("DestructibleLayer"+UnityEngine.Random.Range(0,3));
        }
    }

    public void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.name.Contains("Floor"))
        {
            MyHexagon c = CombatEngineTIO.Instance.CellGrid.GetClosestCellToPosition(transform.position, false) as MyHexagon;
            // The distance test allows up to one cell width plus 10 units from the cell centre;
            // gibs beyond it, on an obstacle or on an invalid cell go to the else branch.
            if (c != null && c.ValidHexInCombat == true && c.Obstacle == null && Vector2.Distance(transform.position, c.transform.position) < CellGrid.WIDTH_OF_CELL + 10)
            {
                if (SpawnBlood == true && Time.time - LastBloodSpawn > 0.1f)
                {
                    LastBloodSpawn = Time.time;

                    GameObject bg = Instantiate(GlobalPrefabs.Instance.FloorBlood[UnityEngine.Random.Range(0, GlobalPrefabs.Instance.FloorBlood.Length)], col.contacts[0].point + new Vector2(0, 0), Quaternion.identity);
                    bg.transform.SetParent(TioDungeons.Instance.CurrentTile.transform);
                }

                // The fade starts whether or not blood was spawned, so every gib on a qualifying
                // cell removes itself.
                StartCoroutine(FadeOut(Image));

            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// After 1 s the body is stopped and made kinematic; after 1.5 s more, alpha falls linearly
    /// from 1 to 0 over 0.7 s; then the object is destroyed, about 3.2 s after the hit.
    /// </summary>
    private IEnumerator FadeOut(SpriteRenderer OtherImage)
    {
        yield return new WaitForSeconds(1);
        Rigidbody2D r = this.GetComponent<Rigidbody2D>();
        r.velocity = Vector2.zero;
        r.freezeRotation = true;
        r.isKinematic = true;
        TinyTween.FloatTween alpha = new TinyTween.FloatTween();
        yield return new WaitForSeconds(1.5f);
        alpha.Start(1.0f, 0, 0.7f, TinyTween.ScaleFuncs.Linear);
        while (alpha.State == TinyTween.TweenState.Running)
        {
            alpha.Update(Time.deltaTime);
            // RGB is kept, and only alpha follows the tween.
            OtherImage.color = new Color(OtherImage.color.r, OtherImage.color.g, OtherImage.color.b, alpha.CurrentValue);
            yield return null;
        }
        Destroy(gameObject);

    }
    
}
