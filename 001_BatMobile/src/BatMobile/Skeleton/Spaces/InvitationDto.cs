/*
 * Carries one invitation to a space: who is invited (email or user key), its status, the target
 * space and when its state last changed.
 */
using System;
using BatMobile.Skeleton.Users;
using Newtonsoft.Json;

namespace BatMobile.Skeleton.Spaces
{
	[Serializable]
	public class InvitationDto
	{
		public string Id { get; set; }
		public string Email { get; set; }
		public string UserKey { get; set; }
		public InviteStatus Status { get; set; }
		public SpaceDto Space { get; set; }
		public string UserData { get; set; }
		public DateTime Date { get; set; }
		public DateTime LastStateModification { get; set; }
	}
}
