/*
 * Groups AutoCAD object ids by layer, with one object layer and a list of associated layers, each
 * side filling its own id collection. Copies of this struct share the same list and collections.
 */
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas {
	public struct AssocObjectGroup {
		private string objectLayer;
		private List<string> assocObjectLayers;
		private ObjectIdCollection assocObjectIds, objectIds;
		
		/// <summary>
		/// Only this constructor creates the collections; a default instance leaves them null.
		/// </summary>
		public AssocObjectGroup( string ObjectLayer, List<string> AssocObjectLayers ) {
			objectLayer = ObjectLayer;
			assocObjectLayers = AssocObjectLayers;
			assocObjectIds = new ObjectIdCollection();
			objectIds = new ObjectIdCollection();
		}

		public bool IsObjectLayer( string Layer ) {
			// Null and empty layer names compare equal here.
			return ( ( objectLayer ?? "" ) == ( Layer ?? "" ) );
		}

		public bool AssocObjectLayersContains( string Layer ) {
			return assocObjectLayers.Contains( Layer );
		}

		public void AddObject_ObjectId( ObjectId id ) {
			objectIds.Add( id );
		}

		public void AddAssocObject_ObjectId( ObjectId id ) {
			assocObjectIds.Add( id );
		}

		public string ObjectLayer {
			get { return objectLayer; }
		}

		public List<string> AssocObjectLayers {
			get { return assocObjectLayers; }
		}

		public ObjectIdCollection Object_IDs {
			get { return objectIds; }
		}

		public ObjectIdCollection AssocObject_IDs {
			get { return assocObjectIds; }
		}
	}
}
