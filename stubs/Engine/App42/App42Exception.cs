// Stand-in for the App42 Cloud API SDK (ShepHertz): the errors a service answers with.
using System;

namespace com.shephertz.app42.paas.sdk.csharp {
	public class App42Exception : Exception {
		public App42Exception(string message) : base(message) { }
	}

	// The user or document asked for is not there.
	public class App42NotFoundException : App42Exception {
		public App42NotFoundException(string message) : base(message) { }
	}
}
