using Tekla.Structures.Model;

namespace pelnovel
{
	public partial class RebarInfo
	{
		public partial class RebarGeometry
		{
			/// <summary>Takes the bar size from the reinforcement and gives hooks of the standard shapes their angle.</summary>
			private void UpdateRebarHooks(Reinforcement reinforcement)
			{
				RebarSize = reinforcement.Size;
				foreach (RebarHookData hook in new[] { StartHook, EndHook })
				{
					if (hook.Shape == RebarHookData.RebarHookShapeEnum.HOOK_90_DEGREES)
						hook.Angle = 90.0;
					else if (hook.Shape == RebarHookData.RebarHookShapeEnum.HOOK_135_DEGREES)
						hook.Angle = 135.0;
					else if (hook.Shape == RebarHookData.RebarHookShapeEnum.HOOK_180_DEGREES)
						hook.Angle = 180.0;
				}
			}
		}
	}
}
