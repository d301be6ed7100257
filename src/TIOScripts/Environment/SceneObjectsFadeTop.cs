/*
 * Changes the alpha of one sprite from combat-grid events, using the CombatGridObstacles found
 * under the parent at combat start. A unit on the up-left or up-right neighbour of any such
 * obstacle sets alpha to 0.45. This happens both at combat start and when a unit enters such a
 * cell. Leaving such a cell restores full opacity only if no other such neighbour still holds a
 * unit. Hovering a cell near an obstacle sets 0.4, and leaving the hover undoes only that exact
 * value.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class SceneObjectsFadeTop : MonoBehaviour {

    /// <summary>
    /// Public, but Start overwrites it with this object's own SpriteRenderer.
    /// </summary>
    public SpriteRenderer Top;

    /// <summary>
    /// Empty until combat starts, so the cell handlers have nothing to match before then.
    /// </summary>
    List<CombatGridObstacle> Obstacles = new List<CombatGridObstacle>();

    void Start()
    {
        Top = GetComponent<SpriteRenderer>();
    }



    public void OnEnable()
    {


        EventManager.Instance.OnEnterCombatCellEvent += Instance_OnEnterCombatCellEvent;
        EventManager.Instance.OnExitCombatCellEvent += Instance_OnExitCombatCellEvent;
        EventManager.Instance.OnCombatStart += Instance_OnCombatStart;
        EventManager.Instance.OnMouseOverCombatCell += Instance_OnMouseOverCombatCell;
        EventManager.Instance.OnMouseExitCombatCell += Instance_OnMouseExitCombatCell;
    }

    public void OnDisable()
    {
        EventManager.Instance.OnEnterCombatCellEvent -= Instance_OnEnterCombatCellEvent;
        EventManager.Instance.OnExitCombatCellEvent -= Instance_OnExitCombatCellEvent;
        EventManager.Instance.OnCombatStart -= Instance_OnCombatStart;
        EventManager.Instance.OnMouseOverCombatCell -= Instance_OnMouseOverCombatCell;
        EventManager.Instance.OnMouseExitCombatCell -= Instance_OnMouseExitCombatCell;
    }

    private void Instance_OnMouseExitCombatCell(Cell cell)
    {
        // The exact 0.4 match means only the hover fade is undone, and the 0.45 occupancy fade
        // survives the mouse leaving.
        if (Top.color.a == 0.4f)
        {
           Top.color = new Color(1, 1, 1, 1);
        }
    }

    private void Instance_OnMouseOverCombatCell(Cell cell)
    {
        if(Obstacles!=null)
        if (Top.color.a == 1)
        {
            foreach (CombatGridObstacle d in Obstacles)
            {
                // 200 is a world-space distance between the hovered cell and an obstacle's hex.
                // The first obstacle within range is enough.
                if (d != null && d.Hex != null && Vector2.Distance(cell.transform.position,d.Hex.transform.position) < 200)
                {
                    Top.color = new Color(1, 1, 1, 0.4f);
                    return;
                }
            }
        }
    }

    private void Instance_OnCombatStart()
    {
        // Searches the parent's whole hierarchy, including siblings and this object. Obstacles not
        // placed on a hex are dropped.
        Obstacles = new List<CombatGridObstacle>(transform.parent.GetComponentsInChildren<CombatGridObstacle>());
        Obstacles.RemoveAll(d => d.Hex == null);

        bool shouldChangeTransparency = false;
        
        foreach (CombatGridObstacle c in Obstacles)
        {
            // Only the two neighbours above an obstacle count as cells covered by it.
            Cell test = c.Hex.GetCelInDirection(HexDirection.UP_LEFT);
            if (test != null)
            {
                if (test.Unit != null)
                {
                    shouldChangeTransparency = true;
                    break;
                }
            }

            test = c.Hex.GetCelInDirection(HexDirection.UP_RIGHT);
            if (test != null)
            {
                if (test.Unit != null)
                {
                    shouldChangeTransparency = true;
                    break;
                }
            }
           
        }

        if (shouldChangeTransparency)
        {
            // Only alpha changes and the RGB is kept. With no unit in those cells, the colour
            // stays as it was.
            Top.color = new Color(Top.color.r, Top.color.g, Top.color.b, 0.45f);
        }
    }

    private void Instance_OnExitCombatCellEvent(Cell cell, BaseClass obj)
    {
        // First pass: is the cell just left an upper neighbour of any obstacle?
        bool selectedCell = false;
            if (Obstacles != null)
            {
                foreach (CombatGridObstacle d in Obstacles)
                {
                    if (d != null && d.Hex != null)
                    {
                        Cell test = d.Hex.GetCelInDirection(HexDirection.UP_LEFT);
                        if (test != null)
                        {
                            if (test == cell)
                            {
                                selectedCell = true;
                                break;
                            }
                        }

                        test = d.Hex.GetCelInDirection(HexDirection.UP_RIGHT);
                        if (test != null)
                        {
                            if (test == cell)
                            {
                                selectedCell = true;
                                break;
                            }
                        }
                    
                    }
                }

                if (selectedCell)
                {
                    // Second pass: any other upper neighbour that still holds a unit keeps the
                    // sprite faded.
                    foreach (CombatGridObstacle d in Obstacles)
                    {
                        if (d != null && d.Hex != null)
                        {
                            Cell test = d.Hex.GetCelInDirection(HexDirection.UP_LEFT);
                            if (test != null)
                            {
                                if (test == cell)
                                {
                                    continue;
                                }
                                // The cell being left is skipped so that only the other neighbour
                                // cells decide.
                                if (test.Unit != null)
                                {
                                    selectedCell = false;
                                    break;
                                }
                            }

                            test = d.Hex.GetCelInDirection(HexDirection.UP_RIGHT);
                            if (test != null)
                            {
                                if (test == cell)
                                {
                                    continue;
                                }
                                if (test.Unit != null)
                                {
                                    selectedCell = false;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Example: a unit leaves obstacle A's up-left cell while another unit stands on
                // obstacle B's up-right cell. The second pass finds B's cell occupied, so alpha
                // stays at 0.45.
                if (selectedCell)
                {
                    Top.color = new Color(Top.color.r, Top.color.g, Top.color.b, 1);
                }
            }
     }

    private void Instance_OnEnterCombatCellEvent(Cell cell, BaseClass obj)
    {

        // Entering an upper-neighbour cell always fades, whatever other units are doing.
        bool selectedCell = false;
        if (Obstacles != null)
        {
            foreach (CombatGridObstacle d in Obstacles)
            {
                if (d != null && d.Hex != null)
                {
                    Cell test = d.Hex.GetCelInDirection(HexDirection.UP_LEFT);
                    if (test != null)
                    {
                        if (test == cell)
                        {
                            selectedCell = true;
                            break;
                        }
                    }

                    test = d.Hex.GetCelInDirection(HexDirection.UP_RIGHT);
                    if (test != null)
                    {
                        if (test == cell)
                        {
                            selectedCell = true;
                            break;
                        }
                    }
                }
            }

            if (selectedCell)
            {
                Top.color = new Color(Top.color.r, Top.color.g, Top.color.b, 0.45f);
            }
        }
    }
}
