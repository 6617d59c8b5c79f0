/// <summary>
/// Parses a reply that carries either an error message or a user with the gold and oil won; only
/// the branch chosen by error is read, so the other branch's fields keep their defaults.
/// </summary>
public class AttackFinishRequest
{
    public bool error;
    public string message;
	public UserRequest user;
	public int won_gold;
	public int won_oil;

    public static AttackFinishRequest FromJson(SimpleJSONOld.JSONNode json)
    {
        AttackFinishRequest finishData = new AttackFinishRequest();

		finishData.error = json["error"].AsBool;
		if(finishData.error)
		{
			finishData.message = json["message"];
		}
		else
		{
			finishData.user = UserRequest.FromJson(json["user"]);
			finishData.won_gold = json["won_gold"].AsInt;
			finishData.won_oil = json["won_oil"].AsInt;
		}

		return finishData;
    }
}
