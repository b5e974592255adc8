/*
 * Two serializable history records that extend HistoryElement, which receives the user and date
 * through its constructor. ModuleHistoryElement adds a new module id, and StateHistoryElement adds
 * an integer state and an optional previous reserve id. Each Clone passes the current fields to a
 * constructor to build a new instance. JsonConstructor tells Newtonsoft.Json to deserialize
 * ModuleHistoryElement through its three-argument constructor.
 */
using Newtonsoft.Json;
using System;

namespace BatMobile.Site.Reserve.History
{
	#region ModuleHistoryElement
	[Serializable]
	public class ModuleHistoryElement : HistoryElement
	{
		#region Public Properties
		public string NewModuleId { get; set; }
		#endregion

		[JsonConstructor]
		public ModuleHistoryElement(string username, DateTime date, string newModuleId) : base(username, date)
		{
			NewModuleId = newModuleId;
		}

		/// <summary>
		/// Builds an entry with an empty user and the NO_DATE_SELECTED sentinel date, so IsValid
		/// returns false until a real date is assigned.
		/// </summary>
		public ModuleHistoryElement(string moduleId) : this(string.Empty, BatMobile.Skeleton.ApplicationServices.NO_DATE_SELECTED, moduleId) { }

		public bool IsValid()
		{
			return Date != BatMobile.Skeleton.ApplicationServices.NO_DATE_SELECTED;
		}

		public ModuleHistoryElement Clone()
		{
			return new ModuleHistoryElement(User, Date, NewModuleId);
		}
	}
	#endregion

	#region StateHistoryElement

	[Serializable()]
	public class StateHistoryElement : HistoryElement
	{
		#region Public Properties

		public int State { get; set; }

		public string PreviousReserveId { get; set; }

		#endregion

		#region Public Constructors
		public StateHistoryElement(string username, DateTime date, int state, string previousReserveId = null) : base(username, date)
		{
			State = state;
			PreviousReserveId = previousReserveId;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Clone this instance.
		/// </summary>
		/// <returns>The clone.</returns>
		public StateHistoryElement Clone()
		{
			return new StateHistoryElement(User, Date, State, PreviousReserveId);
		}

		#endregion
	}

	#endregion
}
