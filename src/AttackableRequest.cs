/// <summary>
/// Parses a reply that holds either an error message or, when error is false, a user and a camp;
/// the fields of the other branch stay null.
/// </summary>
public class AttackableRequest
{
    public bool error;
    public string message;
	public UserRequest user;
	public CampRequest camp;

    public static AttackableRequest FromJson(SimpleJSONOld.JSONNode json)
    {
        AttackableRequest attackableData = new AttackableRequest();
		attackableData.error = json["error"].AsBool;
		if(attackableData.error)
		{
			attackableData.message = json["message"];
		}
		else
		{
			attackableData.user = UserRequest.FromJson(json["user"]);
			attackableData.camp = CampRequest.FromJson(json["camp"]);
		}
		return attackableData;
    }
}
