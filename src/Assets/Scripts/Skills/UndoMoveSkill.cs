// Undo Move: puts the current character back on the cell it started its turn on (when it may still undo).
public class UndoMoveSkill : BaseSkill
{
	public UndoMoveSkill(BaseClass c) : base(c)
	{
		IdName = "UndoMove";
		Name = "Undo Move";

		mResourceSkillIcon = "";
		Description = "Return to where you started this turn.";
		CanTargetEmptyCell = true;
		CanBeDisabled = false;
		IsMovementTypeAbility = true;
		mDamageType = ResistType.NONE;
		mDamageStrength = 0;
		mRange = 0;
		mResourceSkillAnimation = "";

		mToolTipInfo.minimalDetails = true;

		CurrentSkillTypeClassification = SkillTypeClassification.MOVE;
		SkillBarInfoType = InfoBarDetailEnum.None;
	}

	public override bool OnSelectedOnTaskBar(BaseClass user)
	{
		base.OnSelectedOnTaskBar(user);
		if (user.StageObject != null)
		{
			// the stage object undoes only while the grid waits on it, and then shows its move again
			CellGrid grid = CombatEngineTIO.Instance.CellGrid;
			grid.CellGridState = new CellGridStateWaitingForInput(grid, user.StageObject);
			user.StageObject.AttemptUndoMovement();
			if (grid.CellGridState is CellGridStateWaitingForInput)
			{
				grid.CellGridState = new CellGridStateUnitSelected(grid, user.StageObject);
			}
		}
		return false;   // no target to pick: the grid keeps the state the undo left
	}
}
