// The game-server stand-in's Facebook-registration tool (FacebookRegistration.registerFbInServer posts
// userid, fbid, operation=register and hash, form-encoded): answers "userid,fbid" as plain text, which the
// game does not read.
using System.Collections.Specialized;

namespace GameServerStandIn
{
    sealed class FacebookTool
    {
        public string Handle(NameValueCollection form)
        {
            if (form["operation"] != "register")
                throw new ApiError("Unknown operation: " + form["operation"]);
            return form["userid"] + "," + form["fbid"];
        }
    }
}
