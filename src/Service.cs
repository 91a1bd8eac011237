/*
 * Wraps each game-server endpoint in a static method. Each method builds key/value arguments,
 * creates a JSON request with optional success, failure and finally callbacks, starts it and
 * returns the running handle. UpdateUserStatus builds its list at run time so optional fields can
 * be left out, and the other methods pass fixed pairs.
 */
using System;
using ObveZa.MonoBehaviour.WWW.Json;
using System.Collections.Generic;
using UnityEngine;
using ObveZa.MonoBehaviour.Easing;


public static class Service
{
	public static JsonOperation UpdateUserStatus(Action<JsonOperation> success, Action<JsonOperation> failure, Action<JsonOperation> @finally,
	                                             string appVer, string deviceId, string country, string userName, int stage, double playTime, int eventStars, int star, int level, 
	                                             int tapPoints, int eventId, int diamondNum, int coinNum, string userAchieve, string userEvent, string userDifficult, string userItems, bool notificationFlag, string comment, int catId, int bedId)
	{
		// Entries alternate key then value, so each key Add is followed by its value Add.
		List<string> parameterList = new List<string>();
		parameterList.Add("app_ver");
		parameterList.Add(appVer);
		parameterList.Add("device_id");
		parameterList.Add(deviceId);
		parameterList.Add("country_code");
		parameterList.Add(country);
		// Optional fields are sent only when they are present: user_name if it is non-empty,
		// user_state08 if eventId > 0, and icon_id or user_level if catId or bedId > 0. For
		// example, eventId 0 sends no user_state08 pair.
		if(!string.IsNullOrEmpty(userName)){
			parameterList.Add("user_name");
			parameterList.Add(userName);
		}
		parameterList.Add("user_state01");
		parameterList.Add(stage.ToString());
		parameterList.Add("user_state02");
		// playTime is truncated toward zero, so 125.9 is sent as 125.
		parameterList.Add(((int)playTime).ToString());
		parameterList.Add("user_state03");
		parameterList.Add(eventStars.ToString());
		parameterList.Add("user_state04");
		parameterList.Add(star.ToString());
		parameterList.Add("user_state05");
		parameterList.Add(level.ToString());
		// The list skips user_state06 and user_state09.
		parameterList.Add("user_state07");
		parameterList.Add(tapPoints.ToString());
		if(eventId > 0){
			parameterList.Add("user_state08");
			parameterList.Add(eventId.ToString());
		}
		parameterList.Add("user_state10");
		parameterList.Add(diamondNum.ToString());
		parameterList.Add("user_state11");
		parameterList.Add(coinNum.ToString());
		parameterList.Add("user_achieve");
		parameterList.Add(userAchieve);
		parameterList.Add("user_event");
		parameterList.Add(userEvent);
		parameterList.Add("user_difficult");
		parameterList.Add(userDifficult);
		parameterList.Add("user_items");
		parameterList.Add(userItems);
		parameterList.Add("push_flag");
		parameterList.Add(notificationFlag ? "1" : "0");
		parameterList.Add("comment");
		parameterList.Add(comment);
		if(catId > 0){
			parameterList.Add("icon_id");
			parameterList.Add(catId.ToString());
		}
		if(bedId > 0){
			// bedId is sent under the user_level key.
			parameterList.Add("user_level");
			parameterList.Add(bedId.ToString());
		}
		JsonOperation request = 
			JsonManager.Create("https://api.game-server.example:8080/DogLifeWeb/rest/user/updateUserStatus", success, failure, @finally, parameterList.ToArray());
		// The request is already started when the handle is returned.
		request.Start();
		return request;
	}

	public static JsonOperation UpdateUserStatusDeleteFlg(Action<JsonOperation> success, Action<JsonOperation> failure, Action<JsonOperation> @finally, string deviceId)
	{
		// Uses the same endpoint as UpdateUserStatus but sends only device_id and delete_flg 0.
		JsonOperation request = 
			JsonManager.Create("http://api.game-server.example:8080/DogLifeWeb/rest/user/updateUserStatus", 
			                   success, failure, @finally, 
			                   "device_id", deviceId, 
			                   "delete_flg", "0");
		request.Start();
		return request;
	}

	public static JsonOperation LoadUserStatusJewel12(Action<JsonOperation> success, Action<JsonOperation> failure, Action<JsonOperation> @finally, string deviceId)
	{
		JsonOperation request = 
			JsonManager.Create("https://api.game-server.example:8080/DogLifeWeb/rest/user/loadUserStatusJewel12d", 
			                   success, failure, @finally, 
			                   "device_id", deviceId);
		request.Start();
		return request;
	}

	public static JsonOperation InsertFacebook(string facebookId, string requestId, int int01, int int02, int int03, int int04, int int05, string string01, string string02, string string03, string string04, string string05)
	{
		// Converts the five numbers to strings and sends them beside the five text slots; no
		// callbacks are passed, so the caller has only the returned handle.
		JsonOperation request = 
			JsonManager.Create("http://api.game-server.example:8080/DogLifeWeb/rest/facebook/insertFacebook", 
			                   "facebook_id", facebookId, 
			                   "request_id", requestId, 
			                   "int01", int01.ToString(), 
			                   "int02", int02.ToString(), 
			                   "int03", int03.ToString(), 
			                   "int04", int04.ToString(), 
			                   "int05", int05.ToString(), 
			                   "string01", string01, 
			                   "string02", string02, 
			                   "string03", string03, 
			                   "string04", string04, 
			                   "string05", string05);
		request.Start();
		return request;
	}

	public static JsonOperation UpdateFacebookUser()
	{
		// Passes FB.UserId, an empty request ID and no callbacks.
		return UpdateFacebookUser(FB.UserId, string.Empty, null, null, null);
	}

	public static JsonOperation UpdateFacebookUser(string facebookId, string requestId, Action<JsonOperation> success, Action<JsonOperation> failure, Action<JsonOperation> @finally)
	{
		JsonOperation request = 
			JsonManager.Create("http://api.game-server.example:8080/DogLifeWeb/rest/facebook/updateFacebookUser", 
			                   success, failure, @finally,
			                   "facebook_id", facebookId, 
			                   "request_id", requestId);
		request.Start();
		return request;
	}

	public static JsonOperation DeviceLoadChangeCode(Action<JsonOperation> success, Action<JsonOperation> failure, Action<JsonOperation> @finally, string deviceId)
	{
		JsonOperation request = 
			JsonManager.Create("https://api.game-server.example:8080/DogLifeWeb/rest/device/loadChangeCode", 
			                   success, failure, @finally,
			                   "device_id", deviceId);
		request.Start();
		return request;
	}

	public static JsonOperation DeviceExecuteDeviceChange(Action<JsonOperation> success, Action<JsonOperation> failure, Action<JsonOperation> @finally, 
	                                                      string deviceId, string invitationCode, string changeCode)
	{
		// Sends the device ID together with the invitation code and change code given by the
		// caller.
		JsonOperation request = 
			JsonManager.Create("https://api.game-server.example:8080/DogLifeWeb/rest/device/executeDeviceChange", 
			                   success, failure, @finally,
			                   "device_id", deviceId,
			                   "invitation_code", invitationCode,
			                   "change_code", changeCode);
		request.Start();
		return request;
	}
}
