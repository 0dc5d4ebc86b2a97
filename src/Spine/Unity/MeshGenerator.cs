/*
 * Bundles mesh buffers with their generator so that MeshGeneratorDelegate callbacks can fill them.
 */
using UnityEngine;

namespace Spine.Unity {
	public delegate void MeshGeneratorDelegate (MeshGeneratorBuffers buffers);

	/// <summary>
	/// Copying this struct copies the array references, so both copies share the same buffers.
	/// </summary>
	public struct MeshGeneratorBuffers {
		public int vertexCount;
		public Vector3[] vertexBuffer;
		public Vector2[] uvBuffer;
		public Color32[] colorBuffer;
		public MeshGenerator meshGenerator;
	}
}
