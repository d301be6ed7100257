/*
 * A row in the incense picker. It shows an incense's name and point cost, sends selection to its
 * owning CampingIncenseSelectionPop, and pushes its incense into that popup's detail panel when
 * highlighted.
 */
using UnityEngine;
using TMPro;

public class CampingIncenseListItem : GridListItem
{
      CampingIncense Incense;
      [SerializeField] TextMeshProUGUI Name;
      [SerializeField] TextMeshProUGUI Cost;

      [SerializeField] GameObject BG;

      public CampingIncenseSelectionPop Screen;

      public void SetBGVisibility(bool active)
      {
            BG.SetActive(active);
      }

      public void SetIncense(CampingIncense incense)
      {
            Incense = incense;
            Name.SetText(Incense.Name);

            Cost.SetText(Utility.IncensePointsIcon + Incense.PointCost.ToString());
      }

      public override void OnSelect()
      {
            base.OnSelect();
            Screen.SelectIncense(this, Incense);
      }

      public void SetIsSelected(bool isSelected)
      {
            // The check mark is added to the plain name each time rather than toggled, so
            // SetIncense must have run first to set Incense.
            if (isSelected)
                  Name.SetText(Incense.Name + " " + Utility.CheckMarkIcon);
            else
                  Name.SetText(Incense.Name);
      }

      public override void SetHighlight(bool visible, bool updateFocusPos = true)
      {
            base.SetHighlight(visible, updateFocusPos);

            // Only gaining the highlight updates the detail panel, so the panel keeps the last
            // highlighted incense after the highlight moves off.
            if (visible && Screen != null)
            {
                  Screen.SetIncense(Incense);
            }
      }

}
