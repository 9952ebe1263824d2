// Stand-in for the App42 Cloud API SDK (ShepHertz): the callback every service call answers through.
using System;

namespace com.shephertz.app42.paas.sdk.csharp {
	public interface App42CallBack {
		void OnSuccess(object response);
		void OnException(Exception ex);
	}
}
