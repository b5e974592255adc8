/*
 * Tracked way a defect was created, from a long press to the plus buttons or add-next.
 */
namespace BatMobile.SDK.Utils.Tracking
{
    public enum DefectCreationType
    {
        LongPress,
        PlanPlusButton,
        ChecklistPlusButton,
        AddNext
    }
}
