/// <summary>
/// Bundles a defender, an attack and a camp, each parsed from its own JSON key by the matching
/// FromJson.
/// </summary>
public class AttackRequest
{
	public UserRequest defender;
	public AttackItem attack;
	public CampRequest camp;

	public static AttackRequest FromJson(SimpleJSONOld.JSONNode json)
	{
		return new AttackRequest()
		{
			defender = UserRequest.FromJson(json["defender"]),
			attack = AttackItem.FromJson(json["attack"]),
			camp = CampRequest.FromJson(json["camp"])
		};
	}
}
