/*
 * Declares plain data classes whose property names follow the JSON fields of sign-in provider
 * responses, so a JSON deserializer can fill them. They cover a profile with an image and a list
 * of emails, a token response, and a user info record.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;

/// <summary>
/// Summary description for gplus
/// </summary>
public class gplus
{
    public string Id { get; set; }
    public string DisplayName { get; set; }
    public Imageg Image { get; set; }
    public List<Email> Emails { get; set; }
}
public class Email
{
    public string Value { get; set; }
    public string Type { get; set; }
}
public class Imageg
{
    public string url { get; set; }
    public bool isDefault { get; set; }
}
/// <summary>
/// The access_token, token_type, expires_in and refresh_token names match the OAuth 2.0 token
/// response fields. [Serializable] lets instances go into serialized storage such as session state.
/// </summary>
[Serializable]
public class Tokenclass
{
    public string access_token { get; set; }
    public string token_type { get; set; }
    public int expires_in { get; set; }
    public string refresh_token { get; set; }
}
[Serializable]
public class Userclass
{
    public string id { get; set; }
    public string name { get; set; }
    public string given_name { get; set; }
    public string family_name { get; set; }
    public string link { get; set; }
    public string picture { get; set; }
    public string gender { get; set; }
    public string locale { get; set; }
    public string Email { get; set; }
}
