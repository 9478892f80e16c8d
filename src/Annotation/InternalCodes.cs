namespace DravoTec.WinForms.Annotation
{
	/// <summary>
	/// Internal numeric codes; each member equals its index, so values can be converted directly
	/// from integers in the range 0 to 35.
	/// </summary>
	internal enum SlotCode
	{
		Code0  = 0,
		Code1  = 1,
		Code2  = 2,
		Code3  = 3,
		Code4  = 4,
		Code5  = 5,
		Code6  = 6,
		Code7  = 7,
		Code8  = 8,
		Code9  = 9,
		Code10 = 10,
		Code11 = 11,
		Code12 = 12,
		Code13 = 13,
		Code14 = 14,
		Code15 = 15,
		Code16 = 16,
		Code17 = 17,
		Code18 = 18,
		Code19 = 19,
		Code20 = 20,
		Code21 = 21,
		Code22 = 22,
		Code23 = 23,
		Code24 = 24,
		Code25 = 25,
		Code26 = 26,
		Code27 = 27,
		Code28 = 28,
		Code29 = 29,
		Code30 = 30,
		Code31 = 31,
		Code32 = 32,
		Code33 = 33,
		Code34 = 34,
		Code35 = 35,
	}

	/// <summary>
	/// Stage, phase and flag members likewise equal their indexes, with zero as the first
	/// member of each.
	/// </summary>
	internal enum ProcessStage
	{
		Stage0 = 0,
		Stage1 = 1,
		Stage2 = 2,
		Stage3 = 3,
		Stage4 = 4,
		Stage5 = 5,
		Stage6 = 6,
		Stage7 = 7,
		Stage8 = 8,
	}

	internal enum ExecutionPhase
	{
		Phase0  = 0,
		Phase1  = 1,
		Phase2  = 2,
		Phase3  = 3,
		Phase4  = 4,
		Phase5  = 5,
		Phase6  = 6,
		Phase7  = 7,
		Phase8  = 8,
		Phase9  = 9,
		Phase10 = 10,
		Phase11 = 11,
		Phase12 = 12,
		Phase13 = 13,
		Phase14 = 14,
	}

	internal enum StateFlag
	{
		Flag0 = 0,
		Flag1 = 1,
		Flag2 = 2,
	}

	/// <summary>
	/// What the user may do with an annotation; the members are bits that can be OR'ed together.
	/// </summary>
	internal enum LevelKind
	{
		None   = 0,
		Move   = 1,
		Modify = 2,
	}
}
