using System;
using UnityEngine;

namespace ProtoHeatMap {
	/// <summary>
	/// BakedCell contains information representing a BakedCell. 
	/// </summary>
	[Serializable()]
	public class BakedCell {

		/// <summary>
		/// The center of the cell.
		/// </summary>
		public Vector3Serialize cellCenter;

		/// <summary>
		/// The walkable node position.
		/// </summary>
		public Vector3Serialize nodePosition;

		/// <summary>
		/// The distance byte[] array.
		/// </summary>
		public byte[] distance;

		/// <summary>
		/// The visibility byte[] array.
		/// </summary>
		public byte[] visibility;

		/// <summary>
		/// The visibility area arrays byte[] array.
		/// </summary>
		public byte[] visibilityArea;

		/// <summary>
		/// The cells that neighbor this cell.
		/// </summary>
		public ushort[] neighborMap;

		/// <summary>
		/// The subcells contained within this cell.
		/// </summary>
		public SubCell[] subCells;
	}

	/// <summary>
	/// Vector3Serialize contains a serialized Vector3.
	/// </summary>
	[Serializable()]
	public class Vector3Serialize {
		/// <summary>
		/// The x component of the Vector3.
		/// </summary>
		public float x;

		/// <summary>
		/// The y component of the Vector3.
		/// </summary>
		public float y;

		/// <summary>
		/// The z component of the Vector3.
		/// </summary>
		public float z;
		/// <summary>
		/// ToVector3 converts a Vector3Serialize into a Vector3
		/// </summary>
		/// <returns>The Unity Vector3</returns>
		public Vector3 ToVector3() {
			// Rebuilds a Unity Vector3 from the stored components.
			return new Vector3(x, y, z);
		}
	}

	/// <summary>
	/// SubCell contains information about a SubCell. A walkable node position and a integer representing a cell.
	/// </summary>
	[Serializable()]
	public class SubCell {

		/// <summary>
		/// The cell number the nodePosition belongs to.
		/// </summary>
		public ushort cell;

		/// <summary>
		/// The nearest available node position contained in the subcell.
		/// </summary>
		public Vector3Serialize position;

		/// <summary>
		/// Initializes a new SubCell.
		/// </summary>
		/// <param name="position">Position of the SubCell.</param>
		/// <param name="cell">Cell number.</param>
		public SubCell(Vector3 position, ushort cell) {
			// Components are copied into the serializable type, since this class is stored with
			// [Serializable].
			this.position = new Vector3Serialize {
				x = position.x,
				y = position.y,
				z = position.z
			};
			this.cell = cell;
		}
	}
}
