/*
 * Kinds of minute entries an export can include: tasks by state, or notes.
 */
using BatMobile.Site.CompteRendu.Export.Options;
using SolbeRia.XForms.SDK.Resources;

namespace BatMobile.Site.CompteRendu.Export.Options
{
	public enum Element
	{
		TaskToDo,
		TaskDoing,
		TaskDone,
		Note
	}
}
