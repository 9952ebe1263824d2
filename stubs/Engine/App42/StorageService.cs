// Stand-in for the App42 Cloud API SDK (ShepHertz): the storage service, with its JSON documents kept in
// App42Data, per database and collection.
using System.Collections.Generic;
using System.Text.Json;

namespace com.shephertz.app42.paas.sdk.csharp.storage {
	public class StorageService {
		public void FindDocumentByKeyValue(string dbName, string collectionName, string key, string value, App42CallBack requestCallback) {
			List<string> found = Collection(dbName, collectionName).FindAll(d => Matches(d, key, value));
			if (found.Count == 0) {
				requestCallback.OnException(new App42NotFoundException("No document found in " + dbName + "/" + collectionName + " with " + key + " = " + value));
				return;
			}
			requestCallback.OnSuccess(new Storage(found));
		}

		// Replaces every document whose key has this value, or adds the document if none has.
		public void SaveOrUpdateDocumentByKeyValue(string dbName, string collectionName, string key, string value, string newJsonDoc, App42CallBack requestCallback) {
			List<string> docs = Collection(dbName, collectionName);
			docs.RemoveAll(d => Matches(d, key, value));
			docs.Add(newJsonDoc);
			App42Data.Save();
			requestCallback.OnSuccess(new Storage(new[] { newJsonDoc }));
		}

		private static List<string> Collection(string dbName, string collectionName) {
			App42Data.Load();
			string name = dbName + "/" + collectionName;
			if (!App42Data.Collections.ContainsKey(name)) App42Data.Collections[name] = new List<string>();
			return App42Data.Collections[name];
		}

		private static bool Matches(string doc, string key, string value) {
			using (JsonDocument d = JsonDocument.Parse(doc)) {
				JsonElement v;
				if (d.RootElement.ValueKind != JsonValueKind.Object || !d.RootElement.TryGetProperty(key, out v)) return false;
				return (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) == value;
			}
		}
	}
}
