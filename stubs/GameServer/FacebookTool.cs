// The game-server stand-in's Facebook-registration tool (FacebookRegistration.registerFbInServer posts
// userid, fbid, operation=register and hash, form-encoded): keeps the Facebook id registered for each
// player and answers "userid,fbid" as plain text, which the game does not read.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace GameServerStandIn
{
    sealed class FacebookTool
    {
        readonly Dictionary<string, string> registered = new Dictionary<string, string>();

        public string Handle(NameValueCollection form)
        {
            if (form["operation"] != "register")
                throw new ApiError("Unknown operation: " + form["operation"]);
            registered[form["userid"]] = form["fbid"];
            return form["userid"] + "," + form["fbid"];
        }
    }
}
