// Stand-in for the App42 Cloud API SDK (ShepHertz): the JSON documents a storage call answers with.
using System.Collections.Generic;

namespace com.shephertz.app42.paas.sdk.csharp.storage {
	public class Storage {
		private List<JSONDocument> m_Docs = new List<JSONDocument>();

		internal Storage(IEnumerable<string> docs) {
			foreach (string d in docs) m_Docs.Add(new JSONDocument(d));
		}

		public IList<JSONDocument> GetJsonDocList() { return m_Docs; }

		public class JSONDocument {
			private string m_Doc;

			internal JSONDocument(string doc) { m_Doc = doc; }

			public string GetJsonDoc() { return m_Doc; }
		}
	}
}
