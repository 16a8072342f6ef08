/*
 * Declares two enumerations: object categories and quality levels, as plain named values.
 */
namespace AmplifyMotion {

	public enum ObjectType
	{
		None,
		Solid,
		Skinned,
		Cloth,
		Particle
	}

	public enum Quality
	{
		Mobile,
		Standard,
		Standard_SM3,
		SoftEdge_SM3
	}
}
