using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using VellaVio.ChatMapper.Enums;

namespace VellaVio.ChatMapper.Util
{
	/// <summary>
	/// The licence the user entered. A key is "Standard:" or "Pro:" followed by the publisher's
	/// signature of "type|name|email"; only the publisher's private key makes one.
	/// </summary>
	public sealed class License : ApplicationSettingsBase
	{
		private const string PublisherKey = "<RSAKeyValue><Modulus>mA+nj63eRToZrrP2KpYOJQUptnHODuivNOUsiIG/0YsX1gFW22mPEZKu3zvNNOGDEFdJyIMjFQ7AOEKQF/NyQtDdAA35LR8aW/IBzyh7BAQ08DlnZIa7m5qqTzTP8NBTgt7j9Sg8m8HmdPuOcejnJwIqZqNEUZaeEEb3dBrzdeF9XjwymB3/HevKYhjCrEuUcudHfL8wF4zVlyafj283w4+iDhKTrAmq/4kr3+TVrxvAzhoAsVI7BL7LsyHuK4R9OWOAazGJMR+1PIN2yQWZUz/E6Q4Jl3peSKsSZ3Y6EsL7v/q7pM8HA856b18iqXZEoI5chT8+eif6R25ohdxHmw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		private static readonly License DefaultInstance = (License) Synchronized(new License());

		public static License Default { get { return DefaultInstance; } }

		[UserScopedSetting, DefaultSettingValue("")]
		public string Name { get { return (string) this["Name"]; } set { this["Name"] = value; } }

		[UserScopedSetting, DefaultSettingValue("")]
		public string Email { get { return (string) this["Email"]; } set { this["Email"] = value; } }

		[UserScopedSetting, DefaultSettingValue("")]
		public string Key { get { return (string) this["Key"]; } set { this["Key"] = value; } }

		/// <summary>
		/// The type of the entered licence, or Invalid when its key is not signed for its name and
		/// email.
		/// </summary>
		public static LicenceType CheckLicenseKey()
		{
			var parts = Default.Key.Split(new[] {':'}, 2);
			LicenceType type;
			if (parts.Length != 2 || !Enum.TryParse(parts[0], out type) || type == LicenceType.Invalid) return LicenceType.Invalid;
			try
			{
				using (var rsa = new RSACryptoServiceProvider())
				{
					rsa.FromXmlString(PublisherKey);
					var signed = Encoding.UTF8.GetBytes(type + "|" + Default.Name + "|" + Default.Email);
					return rsa.VerifyData(signed, new SHA256CryptoServiceProvider(), Convert.FromBase64String(parts[1])) ? type : LicenceType.Invalid;
				}
			}
			catch (FormatException)
			{
				return LicenceType.Invalid;
			}
		}
	}
}
