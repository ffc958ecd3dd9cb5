/*
 * Serializable user-profile enums covering gender, marital status, ethnicity, sexual orientation,
 * education and connection type. The member names are lowercase identifiers and are used as they
 * stand.
 */
namespace FyberPlugin
{
	[System.Serializable]
	public enum UserGender
	{
		male,
		female,
		other
	}

	[System.Serializable]
	public enum UserMaritalStatus
	{
		single,
		relationship,
		married,
		divorced,
		engaged
	}

	[System.Serializable]
	public enum UserEthnicity
	{
		asian,
		black,
		hispanic,
		indian,
		middle_eastern,
		native_american,
		pacific_islander,
		white,
		other
	}
	
	[System.Serializable]
	public enum UserSexualOrientation
	{
		straight,
		bisexual,
		gay,
		unknown
	}
	
	[System.Serializable]
	public enum UserEducation
	{
		/// <summary>
		/// other comes first, so a default UserEducation value is other rather than none.
		/// </summary>
		other,
		none,
		high_school,
		in_college,
		some_college,
		associates,
		bachelors,
		masters,
		doctorate
	}
	
	[System.Serializable]
	public enum UserConnection
	{
		wifi,
		three_g
	}
}
