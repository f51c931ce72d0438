/*
 * Declares a contract whose implementers report their outcome as a Status through getStatus.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		// Methods

		Status getStatus();
		
	}
}
