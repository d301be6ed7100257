/*
 * A button for one of the camp's two lookout slots, chosen by Index. Selecting it opens a popup
 * listing the living party members, minus whoever holds the other slot. Picking a character stores
 * it, shows its name and reports it to CampingScreen.ChooseLookout. Hovering a choice highlights
 * that character's stats panel, and every action first turns all the panels off.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using I2.Loc;
using System.Linq;
using UnityEngine.EventSystems;

public class CampingLookoutButton : GridListItem, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
      [SerializeField] TextMeshProUGUI Text;

      public BaseClass Character;


      public CampingScreen Screen;
      public int Index;

      public override void Awake()
      {
            base.Awake();

            Text.SetText(LocalizationManager.GetTranslation("tio_Lookout"));
      }

      public override void OnSelect()
      {
            base.OnSelect();

            // ToList makes a separate list, so the removals below don't change the party itself.
            var characters = PartyManager.Instance.GetCurrentAliveParty().ToList();

            // Index 1 excludes Lookout0, and any other Index excludes Lookout1, so one character
            // can't fill both slots.
            if (Index == 1)
            {
                  if (Screen.Lookout0 != null)
                        characters.Remove(Screen.Lookout0);
            }
            else if (Screen.Lookout1 != null)
            {
                  characters.Remove(Screen.Lookout1);
            }

            var popup = PopupManager.Instance.SpawnGenPop(LocalizationManager.GetTranslation("tio_SelectLookout"), LocalizationManager.GetTranslation("tio_SelectLookoutMessage"));
            foreach (var bc in characters)
            {
                  // The first action commits bc, and the second only resets all stats panels and
                  // highlights bc's.
                  popup.AddButton(bc.CharacterInfo.FirstLastName, () =>
                  {
                        foreach (var c in PartyManager.Instance.GetCurrentAliveParty())
                              CombatEngineTIO.Instance.GetPlayerStatsUI(c).OnOff(false);

                        Character = bc;
                        Text.SetText(bc.CharacterInfo.FirstLastName);
                        Screen.ChooseLookout(Index, bc);
                        popup.Shutdown();
                  }, () =>
                  {
                        foreach (var c in PartyManager.Instance.GetCurrentAliveParty())
                              CombatEngineTIO.Instance.GetPlayerStatsUI(c).OnOff(false);

                        CombatEngineTIO.Instance.GetPlayerStatsUI(bc).OnOver();
                  });
            }

            popup.AddCancelButton(() =>
            {
                  foreach (var c in PartyManager.Instance.GetCurrentAliveParty())
                        CombatEngineTIO.Instance.GetPlayerStatsUI(c).OnOff(false);

                  popup.Shutdown();
            }, () =>
            {
                  foreach (var c in PartyManager.Instance.GetCurrentAliveParty())
                        CombatEngineTIO.Instance.GetPlayerStatsUI(c).OnOff(false);
            });

            popup.Show();
      }
}
