// Stand-in for the Google Play services Android binding: only the Status type, which the game's
// Com.Google.Android.Gms.Common.Api.Result names and nothing reads.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}
}
