/*
 * Tracks how many soul fragments this enemy holds and shows the count as a buff entry on its stats
 * UI. Gaining swaps the UI entry for a new buff whose Value is the new total. Using subtracts,
 * edits the existing entry in place, and removes it at zero.
 */
using UnityEngine;

public class SoulFragmentUser : BaseEnemy
{
	public int NumFragments;
	private BuffDebuffMouseOverUI soulFragment;


	public void GainFragment(int num = 1)
	{
		NumFragments += num;
		if(soulFragment != null)
        {
			CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(soulFragment.BufforDebuffObj);
        }
		var buff = new BuffSoulFragment(this, null, 99999);
		buff.Value = NumFragments;
		soulFragment = CombatEngineTIO.Instance.GetPlayerStatsUI(this)?.AddBuff(buff);
		
	}

	public void UseFragment(int num)
    {
		NumFragments -= num;
		// The count is clamped at zero. For example, 3 fragments minus UseFragment(5) gives -2,
		// which becomes 0, so the UI entry is removed below.
		NumFragments = Mathf.Max(0, NumFragments);

		if(soulFragment != null)
        {
			soulFragment.BufforDebuffObj.Value = NumFragments;
			soulFragment.UpdateText();
			if(soulFragment.BufforDebuffObj.Value <= 0)
            {
				CombatEngineTIO.Instance.GetPlayerStatsUI(this).RemoveBuffDebuff(soulFragment.BufforDebuffObj);
			}
		}
	}
}
