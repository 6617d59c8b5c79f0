/*
 * Wraps the game's server calls, each public method posting or getting one endpoint through
 * ServerCaller.Instance and turning the JSON reply into a typed result for the caller. Every
 * method follows the same path: raise the in-flight counter, store the user query string on the
 * shared ServerCaller, build a JSON body, send it, and subscribe to the reply's Done event. The
 * reply handler reports a transport error with its string, or else parses the body, checks its
 * error flag and calls either the success or the error callback. The counter is lowered exactly
 * once on each path, after the callback has run, so listeners to OnNoMoreOnGoingRequests only hear
 * of an idle state once every reply handler has finished.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSONOld;
using System;
using System.Globalization;
using UnityEngine.Events;

public class NetworkAdapter
{

	/// <summary>
	/// Public static version string; no method here reads it.
	/// </summary>
	public static string gameversion = "v1.0.41";
    /// <summary>
    /// Backing field for the lazily created singleton; it stays null until Instance is first read.
    /// </summary>
    private static NetworkAdapter privInstance;
    /// <summary>
    /// The first read creates the one adapter and every later read returns it. The constructor is
    /// private, so this getter is the only way to get an instance.
    /// </summary>
    public static NetworkAdapter Instance
    {
        get
        {
            if (privInstance == null)
            {
                privInstance = new NetworkAdapter();
            }

            return privInstance;
        }
    }

    /// <summary>
    /// Starts with an empty handler, so the setter can invoke it without a null check even when
    /// nobody has subscribed.
    /// </summary>
    public event Action OnNoMoreOnGoingRequests = () => { };
    /// <summary>
    /// Number of requests sent but whose Done handler has not yet finished. Each public method adds
    /// one before sending and removes one in its handler.
    /// </summary>
    private int _OnGoingRequests = 0;
    public int OnGoingRequests
    {
        get
        {
            return _OnGoingRequests;
        }
        // Fires OnNoMoreOnGoingRequests on every assignment that leaves the count at zero. For
        // example, with two requests in flight the count goes 0→1→2; the first reply takes it to 1
        // and nothing fires, the second takes it to 0 and the event fires.
        set
        {
            _OnGoingRequests = value;
            // A handler that starts a new request from its callback raises the count before the
            // outer handler lowers it (1→2→1), so the event does not fire between chained
            // requests.
            if (_OnGoingRequests == 0)
            {
                OnNoMoreOnGoingRequests();
            }
        }
    }


    private NetworkAdapter()
    {
    }

    /// <summary>
    /// Posts to /info with the current UTC tick count and the user id as strings. Unlike the other
    /// methods it never sets AppendToUrl, so it leaves in place whatever query string the last call
    /// stored on ServerCaller.
    /// </summary>
    public void GetServerInfo(int userId, Action<ServerInfoRequest> serverInfo, Action<string> error)
    {
        OnGoingRequests++;
        JSONNode parameters = new JSONObject();

        // Ticks are formatted with InvariantCulture so the digits do not depend on the device
        // locale.
        parameters["datetime"] = DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture);
        parameters["user"] = "" + userId;
        // Done is subscribed to after Post returns, so the reply is handled only through this
        // delegate. Error is non-null for a transport failure; otherwise Json holds the parsed
        // body.
        ServerCaller.Instance.Post("/info", parameters).Done += delegate(JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            // The body is parsed only when a success callback was given. With a null serverInfo, a
            // server-side error flag in the reply is never examined and the error callback is not
            // called.
            if (serverInfo != null)
            {
                ServerInfoRequest si = ServerInfoRequest.FromJson(Json);

                // The server can answer normally yet mark the result as an error; its message is
                // then routed to the same error callback as transport errors.
                if (si.error)
                {
                    if (error != null)
                    {
                        error(si.message);
                    }
                }
                else
                {
                    serverInfo(si);
                }
            }
            // Reached on both the success and the server-error paths, so each request lowers the
            // counter exactly once.
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a ping action to /user and hands back the parsed OkRequest, or its message if the
    /// server flags an error.
    /// </summary>
    public void PingServer(int userId, Action<OkRequest> pingReceived, Action<string> error)
    {
        OnGoingRequests++;
        // AppendToUrl lives on the shared ServerCaller and must be set before Post; each method
        // overwrites the value stored by the one before it.
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;

        JSONNode parameters = new JSONObject();
        parameters["action"] = "ping";
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (pingReceived != null)
            {
                OkRequest o = OkRequest.FromJson(Json);

                if (o.error)
                {
                    if (error != null)
                    {
                        error(o.message);
                    }
                }
                else
                {
                    pingReceived(o);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Fetches the user record with a GET to /user; the only input is the user id in the query
    /// string.
    /// </summary>
    public void GetUser(int userId, Action<UserRequest> userData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        ServerCaller.Instance.Get("/user").Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (userData != null)
            {
                UserRequest u = UserRequest.FromJson(Json);

                if (u.error)
                {
                    if (error != null)
                    {
                        error(u.message);
                    }
                }
                else
                {
                    userData(u);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Fetches the user's camp with a GET to /camp, using the same error routing as GetUser.
    /// </summary>
    public void GetCamp(int userId, Action<CampRequest> campData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        ServerCaller.Instance.Get("/camp").Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (campData != null)
            {
                CampRequest c = CampRequest.FromJson(Json);

                if (c.error)
                {
                    if (error != null)
                    {
                        error(c.message);
                    }
                }
                else
                {
                    campData(c);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Fetches mail with a GET to /mail. The parsed MailRequest goes straight to the success
    /// callback; its error flag is not checked here, so callers must inspect it themselves.
    /// </summary>
    public void GetMail(int userId, Action<MailRequest> mailData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        ServerCaller.Instance.Get("/mail").Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (mailData != null)
            {
                mailData(MailRequest.FromJson(Json));
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Reads one attack by passing the method name and the attack id in the query string. For
    /// userId 7 and attackId 12 the suffix is "?user=7&amp;method=getattack&amp;param=12".
    /// </summary>
    public void GetAttack(int userId, int attackId, Action<AttackRequest> attackData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId + "&method=getattack&param=" + attackId;
        ServerCaller.Instance.Get("/attack").Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            // As in GetMail, the result is not checked for a server error flag before it is handed
            // to the callback.
            if (attackData != null)
            {
                attackData(AttackRequest.FromJson(Json));
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Asks /attack for attackable targets, passing the xp value as the param. For userId 7 and xp
    /// 300 the suffix is "?user=7&amp;method=getattackable&amp;param=300". The parsed result is
    /// passed on without checking its error flag.
    /// </summary>
    public void GetAttackable(int userId, int xp, Action<AttackableRequest> attackableData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId + "&method=getattackable&param=" + xp;
        ServerCaller.Instance.Get("/attack").Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (attackableData != null)
            {
                attackableData(AttackableRequest.FromJson(Json));
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a build action to /camp with the building type as its integer enum value and a nested
    /// position object. The same building instance is handed back to the success callback together
    /// with the parsed reply, so the caller can match the reply to the object it placed.
    /// </summary>
    public void BuildObject(int userId, MultiplayerBuilding building, Action<MultiplayerBuilding, BuildRequest> buildData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;

        JSONNode parameters = new JSONObject();
        parameters["action"] = "build";
        // The enum is cast to int and formatted with InvariantCulture, so the server receives a
        // plain number rather than the enum name.
        parameters["type"] = ((int)building.Data.Type).ToString(CultureInfo.InvariantCulture);
        // Position must be created as an object before its x and y children are assigned; Units[0]
        // and Units[1] are read as the x and y values.
        parameters["position"] = new JSONObject();
        parameters["position"]["x"] = new JSONData(building.Data.Units[0]);
        parameters["position"]["y"] = new JSONData(building.Data.Units[1]);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (buildData != null)
            {
                BuildRequest b = BuildRequest.FromJson(Json);
                if (b.error)
                {
                    if (error != null)
                    {
                        error(b.message);
                    }
                }
                else
                {
                    buildData(building, b);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a diamond purchase to /user with the amount and a receipt string; the reply is an
    /// OkRequest.
    /// </summary>
    public void SendBoughtDiamonds(int userId, int amount, string receipt, Action<OkRequest> diamondsAccepted, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "buydiamonds";
        parameters["amount"] = "" + amount;
        // A null receipt is sent as the literal "none", so the receipt field is always present in
        // the body.
        parameters["receipt"] = (receipt == null ? "none" : receipt);
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (diamondsAccepted != null)
            {
                OkRequest u = OkRequest.FromJson(Json);

                if (u.error)
                {
                    if (error != null)
                    {
                        error(u.message);
                    }
                }
                else
                {
                    diamondsAccepted(u);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a healthairplane action with the plane type as an integer. The timeleft argument is
    /// sent under the "health" key.
    /// </summary>
    public void SendHealthAirplane(int userId, PlaneType airplane, int timeleft, Action<OkRequest> doneRepair, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "healthairplane";
        parameters["airplane"] = "" + (int)airplane;
        parameters["health"] = "" + timeleft;
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneRepair != null)
            {
                OkRequest u = OkRequest.FromJson(Json);

                if (u.error)
                {
                    if (error != null)
                    {
                        error(u.message);
                    }
                }
                else
                {
                    doneRepair(u);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a buyairplane action. Unlike most methods, the error callback takes a
    /// BuyAirplaneRequest instead of a string, so both failure kinds arrive with a money value
    /// attached.
    /// </summary>
    public void SendBuyAirplane(int userId, PlaneType airplane, Action<BuyAirplaneRequest> doneBuy, Action<BuyAirplaneRequest> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "buyairplane";
        parameters["airplane"] = "" + (int)airplane;
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                // On a transport failure no reply exists, so an error result is built locally,
                // carrying the message and the user's current money from UserManager. Handlers can
                // then restore the displayed money the same way they would after a server-side
                // refusal.
                if (error != null)
                {
                    BuyAirplaneRequest BError = new BuyAirplaneRequest();
                    BError.error = true;
                    BError.message = Error;
                    BError.money = UserManager.Instance.User.Money;
                    error(BError);
                }
                OnGoingRequests--;
                return;
            }

            if (doneBuy != null)
            {
                BuyAirplaneRequest b = BuyAirplaneRequest.FromJson(Json);

                // A server-side refusal passes the whole parsed object to the error callback, with
                // whatever money value the server returned.
                if (b.error)
                {
                    if (error != null)
                    {
                        error(b);
                    }
                }
                else
                {
                    doneBuy(b);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a repairairplane action. Like SendBuyAirplane, both failure kinds reach the error
    /// callback as a RepairAirplaneRequest, here carrying a diamonds value.
    /// </summary>
    public void SendRepairAirplane(int userId, PlaneType airplane, Action<RepairAirplaneRequest> doneRepair, Action<RepairAirplaneRequest> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "repairairplane";
        parameters["airplane"] = "" + (int)airplane;
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                // The locally built error result takes its diamonds from UserManager's current
                // user, since a failed transport returns no diamond count.
                if (error != null)
                {
                    RepairAirplaneRequest RError = new RepairAirplaneRequest();
                    RError.error = true;
                    RError.message = Error;
                    RError.diamonds = UserManager.Instance.User.Diamonds;
                    error(RError);
                }
                OnGoingRequests--;
                return;
            }

            if (doneRepair != null)
            {
                RepairAirplaneRequest u = RepairAirplaneRequest.FromJson(Json);

                if (u.error)
                {
                    if (error != null)
                    {
                        error(u);
                    }
                }
                else
                {
                    doneRepair(u);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a changename action with the new username as given. The reply is parsed as a
    /// ChangeNameRequest and its message is reported if the server flags an error.
    /// </summary>
    public void SendNameChange(int userId, string newname, Action<ChangeNameRequest> doneNameChange, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "changename";
        parameters["username"] = newname;
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneNameChange != null)
            {
                ChangeNameRequest c = ChangeNameRequest.FromJson(Json);

                if (c.error)
                {
                    if (error != null)
                    {
                        error(c.message);
                    }
                }
                else
                {
                    doneNameChange(c);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a changeavatar action with the avatar index as a string; the reply is an OkRequest.
    /// </summary>
    public void SendAvatarChange(int userId, int avatar, Action<OkRequest> doneAvatarChange, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "changeavatar";
        parameters["avatar"] = avatar.ToString();
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneAvatarChange != null)
            {

                OkRequest o = OkRequest.FromJson(Json);

                if (o.error)
                {
                    if (error != null)
                    {
                        error(o.message);
                    }
                }
                else
                {
                    doneAvatarChange(o);
                }
            }
            OnGoingRequests--;
        };
    }
    /// <summary>
    /// Posts an update action to /user. The query string uses the id of the user argument, but the
    /// body is built from UserManager.Instance.ToServerJson() and UserManager's current user name,
    /// so the argument contributes only its id.
    /// </summary>
    public void SendUpdateUser(User user, Action<UserRequest> doneCreate, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + user.Id;
        // Writes the current user's status to the Unity log at error level on every call.
        Debug.LogError("sendupdateuser, status:" + UserManager.Instance.User.Status);
        // The body starts as the full server JSON of the current user, and the username and action
        // keys are then set on top of it.
        JSONNode parameters = UserManager.Instance.ToServerJson();
        parameters["username"] = UserManager.Instance.User.Name;
        parameters["action"] = "update";
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneCreate != null)
            {

                UserRequest u = UserRequest.FromJson(Json);

                if (u.error)
                {
                    if (error != null)
                    {
                        error(u.message);
                    }
                }
                else
                {
                    doneCreate(u);
                }
            }
            OnGoingRequests--;
        };
    }
    /// <summary>
    /// Posts a getOrCreate action carrying the same body as SendUpdateUser, minus the log line. The
    /// success callback receives the user record the server returns.
    /// </summary>
    public void SendGetOrCreateUser(User user, Action<UserRequest> doneCreate, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + user.Id;
        JSONNode parameters = UserManager.Instance.ToServerJson();
        parameters["username"] = UserManager.Instance.User.Name;
        parameters["action"] = "getOrCreate";
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneCreate != null)
            {
                UserRequest u = UserRequest.FromJson(Json);

                if (u.error)
                {
                    if (error != null)
                    {
                        error(u.message);
                    }
                }
                else
                {
                    doneCreate(u);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts an upgrade action for one building id to /camp and returns the parsed UpgradeRequest.
    /// </summary>
    public void SendUpgrade(int userId, int buildingId, Action<UpgradeRequest> upgradeData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "upgrade";
        parameters["buildingid"] = buildingId.ToString(CultureInfo.InvariantCulture);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (upgradeData != null)
            {
                UpgradeRequest u = UpgradeRequest.FromJson(Json);
                if (u.error)
                {
                    if (error != null)
                    {
                        error(u.message);
                    }
                }
                else
                {
                    upgradeData(u);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a gather action for one building id and returns the parsed GatherRequest, or its
    /// message on a server-side error.
    /// </summary>
    public void GatherResources(int userId, int buildingId, Action<GatherRequest> gatherData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "gather";
        parameters["buildingid"] = buildingId.ToString(CultureInfo.InvariantCulture);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (gatherData != null)
            {
                GatherRequest g = GatherRequest.FromJson(Json);
                if (g.error)
                {
                    if (error != null)
                    {
                        error(g.message);
                    }
                }
                else
                {
                    gatherData(g);
                }
            }
            OnGoingRequests--;
        };
    }



    /// <summary>
    /// Posts a position action with the building's id, flipped state and x/y units. The reply body
    /// is never parsed: any reply without a transport error counts as success, and the callback
    /// receives no data.
    /// </summary>
    public void PositionBuilding(int userId, BuildingModel Data, Action positionData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "position";
        parameters["id"] = Data.Id.ToString(CultureInfo.InvariantCulture);
        // Flipped is sent in its default ToString form and not with InvariantCulture.
        parameters["flipped"] = Data.Flipped.ToString();
        parameters["position"] = new JSONObject();
        parameters["position"]["x"] = new JSONData(Data.Units[0]);
        parameters["position"]["y"] = new JSONData(Data.Units[1]);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (positionData != null)
            {
                positionData();
            }
            OnGoingRequests--;
        };
    }


    /// <summary>
    /// Posts done-upgrading for a building id; the reply is parsed as a DoneUpgradingRequest.
    /// </summary>
    public void SendDoneUpgrading(int userId, int buildingId, Action<DoneUpgradingRequest> doneUpgrading, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "done-upgrading";
        parameters["buildingid"] = buildingId.ToString(CultureInfo.InvariantCulture);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneUpgrading != null)
            {
                DoneUpgradingRequest d = DoneUpgradingRequest.FromJson(Json);

                if (d.error)
                {
                    if (error != null)
                    {
                        error(d.message);
                    }
                }
                else
                {
                    doneUpgrading(d);
                }
            }
            OnGoingRequests--;
        };
    }


    /// <summary>
    /// Posts done-building for a building id. The reply is parsed with the same
    /// DoneUpgradingRequest type as SendDoneUpgrading, so both callbacks receive the same shape.
    /// </summary>
    public void SendDoneBuilding(int userId, int buildingId, Action<DoneUpgradingRequest> doneBuilding, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "done-building";
        parameters["buildingid"] = buildingId.ToString(CultureInfo.InvariantCulture);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneBuilding != null)
            {
                DoneUpgradingRequest d = DoneUpgradingRequest.FromJson(Json);

                if (d.error)
                {
                    if (error != null)
                    {
                        error(d.message);
                    }
                }
                else
                {
                    doneBuilding(d);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a cancel action for the building's id. On success the callback gets the parsed
    /// CancelRequest along with the building that was passed in, so the caller can apply the result
    /// to that object.
    /// </summary>
    public void SendCancelAction(int userId, MultiplayerBuilding building, Action<CancelRequest, MultiplayerBuilding> onCancel, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "cancel";
        parameters["buildingid"] = building.Data.Id.ToString(CultureInfo.InvariantCulture);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (onCancel != null)
            {
                CancelRequest s = CancelRequest.FromJson(Json);

                if (s.error)
                {
                    if (error != null)
                    {
                        error(s.message);
                    }
                }
                else
                {
                    onCancel(s, building);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a speedup action with the building id and the diamond amount the caller has chosen to
    /// spend. The building is handed back with the parsed SpeedUpRequest.
    /// </summary>
    public void SendSpeedUp(int userId, MultiplayerBuilding building, int diamonds, Action<SpeedUpRequest, MultiplayerBuilding> onSpeedUp, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "speedup";
        parameters["buildingid"] = building.Data.Id.ToString(CultureInfo.InvariantCulture);
        parameters["diamonds"] = diamonds.ToString(CultureInfo.InvariantCulture);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (onSpeedUp != null)
            {
                SpeedUpRequest s = SpeedUpRequest.FromJson(Json);

                if (s.error)
                {
                    if (error != null)
                    {
                        error(s.message);
                    }
                }
                else
                {
                    onSpeedUp(s, building);
                }
            }
            OnGoingRequests--;
        };
    }


    /// <summary>
    /// Posts done-demolishing for a building id and returns the parsed DoneDemolishingRequest.
    /// </summary>
    public void SendDoneDemolishing(int userId, int buildingId, Action<DoneDemolishingRequest> doneDemolishing, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "done-demolishing";
        parameters["buildingid"] = buildingId.ToString(CultureInfo.InvariantCulture);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneDemolishing != null)
            {
                DoneDemolishingRequest d = DoneDemolishingRequest.FromJson(Json);

                if (d.error)
                {
                    if (error != null)
                    {
                        error(d.message);
                    }
                }
                else
                {
                    doneDemolishing(d);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts an addqueue action to /camp whose queue field is the list serialized by
    /// MultiplayerSettings.QueueToJson.
    /// </summary>
    public void SendConstruct(int userId, List<HangarTrainingQueue> queue, Action<ConstructRequest> doneConstruct, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "addqueue";
        parameters["queue"] = MultiplayerSettings.QueueToJson(queue);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneConstruct != null)
            {
                ConstructRequest c = ConstructRequest.FromJson(Json);

                if (c.error)
                {
                    if (error != null)
                    {
                        error(c.message);
                    }
                }
                else
                {
                    doneConstruct(c);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts an upgradeweapon action with the airplane type as its integer value; the reply is an
    /// OkRequest.
    /// </summary>
    public void SendUpgradeWeapon(int userId, MultiplayerAirplaneType type, Action<OkRequest> doneUpgradeWeapon, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "upgradeweapon";
        parameters["type"] = "" + (int)type;
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneUpgradeWeapon != null)
            {
                OkRequest s = OkRequest.FromJson(Json);

                if (s.error)
                {
                    if (error != null)
                    {
                        error(s.message);
                    }
                }
                else
                {
                    doneUpgradeWeapon(s);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts a demolish action for the building's id. On success the model passed in is attached to
    /// the parsed DemolishRequest before the callback runs, so the handler gets both the server
    /// reply and the local building.
    /// </summary>
    public void SendDemolish(int userId, BuildingModel building, Action<DemolishRequest> doneDemolishing, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "demolish";
        parameters["buildingid"] = building.Id.ToString(CultureInfo.InvariantCulture);
        ServerCaller.Instance.Post("/camp", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (doneDemolishing != null)
            {
                DemolishRequest d = DemolishRequest.FromJson(Json);

                if (d.error)
                {
                    if (error != null)
                    {
                        error(d.message);
                    }
                }
                else
                {
                    d.building = building;
                    doneDemolishing(d);
                }
            }
            OnGoingRequests--;
        };
    }


    /// <summary>
    /// Posts the caller's JSON to /attack with an attackfinish action added.
    /// </summary>
    public void SendAttackFinish(int userId, JSONNode json, Action<AttackFinishRequest> attackFinishData, Action<string> error)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + userId;
        // Writes the action key into the caller's own node, so that node keeps the key after this
        // call returns.
        json["action"] = "attackfinish";
        ServerCaller.Instance.Post("/attack", json).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (error != null)
                {
                    error(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (attackFinishData != null)
            {
                AttackFinishRequest a = AttackFinishRequest.FromJson(Json);

                if (a.error)
                {
                    if (error != null)
                    {
                        error(a.message);
                    }
                }
                else
                {
                    attackFinishData(a);
                }
            }
            OnGoingRequests--;
        };
    }

    /// <summary>
    /// Posts exchangeDiamonds with the resource name and amount. The user id comes from
    /// UserManager's current user, not from a parameter.
    /// </summary>
    public void ExchangeDiamonds(string resource, int amount, Action<ExchangeRequest> OnSuccess, Action<string> OnError)
    {
        OnGoingRequests++;
        // Reading UserManager.Instance.User.Id here means a current user must already be set
        // before this method is called.
        ServerCaller.Instance.AppendToUrl = "?user=" + UserManager.Instance.User.Id;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "exchangeDiamonds";
        parameters["amount"] = amount.ToString();
        parameters["resource"] = resource;
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (OnError != null)
                {
                    OnError(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (OnSuccess != null)
            {
                ExchangeRequest g = ExchangeRequest.FromJson(Json);

                if (g.error)
                {
                    if (OnError != null)
                    {
                        OnError(g.message);
                    }
                }
                else
                {
                    OnSuccess(g);
                }
            }
            OnGoingRequests--;
        };
    }
    /// <summary>
    /// Posts giveDiamonds with the amount for UserManager's current user and reports the OkRequest,
    /// or its message if the server flags an error.
    /// </summary>
    public void GiveDiamonds(int amount, Action<OkRequest> OnSuccess, Action<string> OnError)
    {
        OnGoingRequests++;
        ServerCaller.Instance.AppendToUrl = "?user=" + UserManager.Instance.User.Id;
        JSONNode parameters = new JSONObject();
        parameters["action"] = "giveDiamonds";
        parameters["amount"] = amount.ToString();
        ServerCaller.Instance.Post("/user", parameters).Done += delegate (JSONNode Json, string Error)
        {
            if (Error != null)
            {
                if (OnError != null)
                {
                    OnError(Error);
                }
                OnGoingRequests--;
                return;
            }

            if (OnSuccess != null)
            {
                OkRequest g = OkRequest.FromJson(Json);

                if (g.error)
                {
                    if (OnError != null)
                    {
                        OnError(g.message);
                    }
                }
                else
                {
                    OnSuccess(g);
                }
            }
            OnGoingRequests--;
        };
    }

}
