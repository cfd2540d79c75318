/*
 * Request builders: HttpWWW holds the target URL and HttpWWW_form posts a WWWForm whose single
 * packet field carries either a JSON object's text or a given string. GetWWW sends the form,
 * GetRowWWW requests the bare URL, and the static Encrypt and Decrypt helpers run Triple DES in
 * CBC mode over UTF-8 text with Base64 output.
 */
using UnityEngine;


using System.IO;
using System.Text;
using System.Security.Cryptography;

using ANMiniJSON;

public abstract class HttpWWW
{
	protected string m_url = string.Empty;
	
	public HttpWWW( string _url )
	{
		m_url = _url;
	}
	
	public void SetUrl( string _url )
	{
		m_url = _url;
	}
	
	public abstract void SetForm( WWWForm _form );
	public abstract void SetJson( JSONObject js);
	public abstract void SetNull( string packet);
	public abstract void ClearData();
	public abstract void SetData(string _key, string _data);
	public abstract void SetData(string _key, object _data);
	public abstract WWW GetWWW();
	public abstract WWW GetRowWWW();
}

public class HttpWWW_form : HttpWWW
{
	WWWForm m_form;

	public HttpWWW_form( string _url ) : base( _url ) {}

	AES256Cipher aes;
	
	
	public override void SetForm( WWWForm _form )
	{
		m_form = _form;
	}

	static string m_szIv = "0cISw6We";
	static string m_key = "REPLACE_WITH_24CHAR_KEY!";

	public override void SetJson( JSONObject obj) 
	{
		Debug.Log("Call JSON : " + m_url);

		// SetJson and SetNull each replace the stored form, so only the last call before GetWWW is
		// sent.
		WWWForm _sendJson = new WWWForm();
		_sendJson.AddField("packet", obj.ToString());
		SetForm(_sendJson);
	}

	public override void SetNull( string packet) 
	{

		Debug.Log("Call JSON : " + m_url);
		
		WWWForm _sendJson = new WWWForm();
		_sendJson.AddField("packet", packet);
		SetForm(_sendJson);
	}

	public override WWW GetRowWWW()
	{
		WWW www = new WWW( m_url );
		return www;
	}

	public override WWW GetWWW()
	{
		Debug.Log(m_url);

		WWW www = new WWW( m_url, m_form );
		return www;
	}

	/// <summary>
	/// ClearData and both SetData overloads do nothing in this class.
	/// </summary>
	public override void ClearData() 
	{}

	public override void SetData(string _key, string _data) 
	{}

	public override void SetData(string _key, object _data) 
	{}

	public static string Encrypt(string input) 
	{
		TripleDES tripleDes = TripleDES.Create();
		// Setting IV and Key throws unless the ASCII bytes are 8 bytes long and 16 or 24 bytes
		// long respectively.
		tripleDes.IV = Encoding.ASCII.GetBytes(m_szIv);
		tripleDes.Key = Encoding.ASCII.GetBytes(m_key);
		tripleDes.Mode = CipherMode.CBC;
		
		ICryptoTransform transform = tripleDes.CreateEncryptor();
		byte[] inputbuffer = Encoding.UTF8.GetBytes(input);
		// Default PKCS7 padding fills to 8-byte blocks: a 5-byte input yields 8 bytes, 12 Base64
		// characters; a 16-byte input gains a full block, giving 24 bytes.
		byte[] outputbuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);
		return System.Convert.ToBase64String(outputbuffer, 0, outputbuffer.Length);
	}
	
	public static string Decrypt(string input) 
	{
		TripleDES tripleDes = TripleDES.Create();
		tripleDes.IV = Encoding.ASCII.GetBytes(m_szIv);
		tripleDes.Key = Encoding.ASCII.GetBytes(m_key);
		tripleDes.Mode = CipherMode.CBC;
		
		ICryptoTransform transform = tripleDes.CreateDecryptor();
		byte[] inputbuffer = System.Convert.FromBase64String(input);
		byte[] outputbuffer = transform.TransformFinalBlock(inputbuffer, 0, inputbuffer.Length);
		return Encoding.UTF8.GetString(outputbuffer);
	}
}
