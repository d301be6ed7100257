/*
 * Holds a row of input hints. AddHint creates the hint prefab under this bar and records its
 * UiHintObject, RemoveHint destroys every hint whose bound action name matches, and ClearHints
 * destroys all recorded hint objects.
 */
using System.Collections.Generic;
using UnityEngine;



	public class HintBar : MonoBehaviour
	{
        private List<UiHintObject> Hints = new List<UiHintObject>();

        [SerializeField]
        private GameObject HintPrefab;



        public void AddHint (string input, string text)
        {
            GameObject obj = Object.Instantiate (HintPrefab, transform);
            obj.GetComponent <UiHintObject> ().SetHint (input, text);

            UiHintObject hint = obj.GetComponent <UiHintObject> ();
            Hints.Add (hint);
        }

        public void SetVisible (bool visible)
        {
            gameObject.SetActive (visible);
        }

        public void RemoveHint (string input)
        {
            for (int i = 0; i < Hints.Count; i++)
            {
                // The null check skips hints whose GameObject has already been destroyed, such as
                // one that removed itself in SetHint because it had no binding.
                if (Hints [i] != null && Hints [i].Action.name == input)
                {
                    Object.Destroy (Hints [i].gameObject);

                    Hints.RemoveAt (i);
                    // Steps back so the element that moved into slot i after RemoveAt is checked
                    // too; this lets several hints with the same action all be removed.
                    i--;
                }
            }
        }

        public void ClearHints ()
        {
            for (int i = 0; i < Hints.Count; i++)
            {
                if (Hints[i] != null)
                {
                    Object.Destroy(Hints[i].gameObject);
                }
            }
        }
    }
