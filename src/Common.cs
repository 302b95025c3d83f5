/*
 * Gathers static helpers: two line materials built from inline ShaderLab source, text forms of
 * matrices, vectors and quaternions used by the XML records, and extraction of rotation and
 * translation from a matrix. The to-string and from-string methods pair up as comma-separated
 * lists in the same component order, so a value written by one reads back with the other.
 */
using UnityEngine;
public class Common
{
	public static int GUID = 0;
	
	public static int numCircleSegment = 12;
	
	private static Material _lineMaterial;
	
    /// <summary>
    /// Built once and cached. HideAndDontSave keeps the material and its shader out of the
    /// hierarchy and saved scenes and stops them being unloaded as unused. The shader blends vertex
    /// colour by alpha, with no depth writes and no culling.
    /// </summary>
    public static Material GetLineMaterial()
    {
    	if (_lineMaterial == null)
		{
			_lineMaterial = new Material( "Shader \"Lines/Colored Blended\" {" 
				+ "SubShader { Pass { " 
				+ "  BindChannels { Bind \"Color\",color } "
				+ "  Blend SrcAlpha OneMinusSrcAlpha " 
				+ "  ZWrite Off Cull Off Fog { Mode Off }} } }" );
			_lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			_lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
        return _lineMaterial;
    }

    /// <summary>
    /// Unlike GetLineMaterial this returns a new material on every call, with the colour baked in
    /// as the shader's default _Color; red gives "(1,0,0,1)". It writes depth and applies an
    /// offset.
    /// </summary>
    public static Material GetColoredLineMaterial(Color color)
    {
        return new Material("Shader \"Lines/Background\" { Properties { _Color (\"Main Color\", Color) = (" +
            color.r + "," + color.g + "," + color.b + "," + color.a + ") } SubShader { Pass { ZWrite on " + 
            " Blend SrcAlpha OneMinusSrcAlpha Colormask RGBA Lighting Off Offset 1, 1 Color[_Color] }}}");
	}

	/// <summary>
	/// Writes rows 0 to 2 in row order, 12 values; row 3 is not stored.
	/// </summary>
	public static string MatrixToString(Matrix4x4 mat)
    {
        string val = mat[0, 0].ToString();
        val += "," + mat[0, 1].ToString();
        val += "," + mat[0, 2].ToString();
        val += "," + mat[0, 3].ToString();
        val += "," + mat[1, 0].ToString();
        val += "," + mat[1, 1].ToString();
        val += "," + mat[1, 2].ToString();
        val += "," + mat[1, 3].ToString();
        val += "," + mat[2, 0].ToString();
        val += "," + mat[2, 1].ToString();
        val += "," + mat[2, 2].ToString();
        val += "," + mat[2, 3].ToString(); 
        return val;
    }
    
    public static Matrix4x4 StringToMatrix(string text)
    {
        string[] values = text.Split(',');
        // A new Matrix4x4 is all zero, so row 3 stays zero rather than (0,0,0,1); fewer than 12
        // values makes the indexing throw.
        Matrix4x4 mat = new Matrix4x4();
        mat[0, 0] = float.Parse(values[0]);//row column
        mat[0, 1] = float.Parse(values[1]);
        mat[0, 2] = float.Parse(values[2]);
        mat[0, 3] = float.Parse(values[3]);
        mat[1, 0] = float.Parse(values[4]);
        mat[1, 1] = float.Parse(values[5]);
        mat[1, 2] = float.Parse(values[6]);
        mat[1, 3] = float.Parse(values[7]);
        mat[2, 0] = float.Parse(values[8]);
        mat[2, 1] = float.Parse(values[9]);
        mat[2, 2] = float.Parse(values[10]);
        mat[2, 3] = float.Parse(values[11]);
        return mat;
    }
    
    public static string VectorToString(Vector3 vector)
    {
		return string.Format("{0},{1},{2}", vector.x, vector.y, vector.z);
    }
    
    /// <summary>
    /// Needs at least three comma-separated numbers: "1,2.5,-3" gives (1, 2.5, -3), and extra
    /// values are ignored.
    /// </summary>
    public static Vector3 StringToVector(string pos)
    {
		string[] values = pos.Split(',');
		return new Vector3(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
    }
	
	public static string QuaternionToString(Quaternion quaternion)
    {
		return string.Format("{0},{1},{2},{3}", quaternion.x, quaternion.y, quaternion.z, quaternion.w);
    }
    
    /// <summary>
    /// Reads x, y, z, w in the order QuaternionToString writes them; the result is not
    /// renormalized.
    /// </summary>
    public static Quaternion StringToQuaternion(string q)
    {
        string[] values = q.Split(',');
        Quaternion quaternion = new Quaternion();
    	quaternion.x = float.Parse(values[0]);
    	quaternion.y = float.Parse(values[1]);
    	quaternion.z = float.Parse(values[2]);
    	quaternion.w = float.Parse(values[3]);
        return quaternion;
    }
    
    /// <summary>
    /// Expects the upper 3x3 to be a pure rotation. The branch is picked by the trace or the
    /// largest diagonal entry so s stays well above zero. Identity has trace 3, so s = sqrt(4)·2 =
    /// 4 and q = (0,0,0,1). A 180° turn about X has diagonal (1,-1,-1), takes the second branch
    /// with s = 4, and gives q = (1,0,0,0).
    /// </summary>
    public static Quaternion QuaternionFromMatrix(Matrix4x4 m)
    { 
        Quaternion q = new Quaternion();
        float trace = m[0, 0] + m[1, 1] + m[2, 2];
        float s;
        if (trace > 0)
        {             
            s = Mathf.Sqrt(trace + 1.0f) * 2.0f;
            q.w = 0.25f * s;
            q.x = (m[2, 1] - m[1, 2]) / s;
            q.y = (m[0, 2] - m[2, 0]) / s;
            q.z = (m[1, 0] - m[0, 1]) / s;
        }
        else if (m[0, 0] > m[1, 1] && m[0, 0] > m[2, 2])
        {
            s = Mathf.Sqrt(1.0f + m[0, 0] - m[1, 1] - m[2, 2]) * 2.0f;
            q.w = (m[2, 1] - m[1, 2]) / s;
            q.x = 0.25f * s;
            q.y = (m[0, 1] + m[1, 0]) / s;
            q.z = (m[0, 2] + m[2, 0]) / s;
        }
        else if (m[1, 1] > m[2, 2])
        {
            s = Mathf.Sqrt(1.0f + m[1, 1] - m[0, 0] - m[2, 2]) * 2.0f;
            q.w = (m[0, 2] - m[2, 0]) / s;
            q.x = (m[0, 1] + m[1, 0]) / s;
            q.y = 0.25f * s;
            q.z = (m[1, 2] + m[2, 1]) / s;
        }
        else
        {
            s = Mathf.Sqrt(1.0f + m[2, 2] - m[0, 0] - m[1, 1]) * 2.0f;
            q.w = (m[1, 0] - m[0, 1]) / s;
            q.x = (m[0, 2] + m[2, 0]) / s;
            q.y = (m[1, 2] + m[2, 1]) / s;
            q.z = 0.25f * s;
        }        
        return q;
    }
    
    public static Vector3 VectorFromMatrix(Matrix4x4 m)
    {
        // Column 3 holds the translation of an affine matrix.
        return new Vector3(m[0, 3], m[1, 3], m[2, 3]);
    }
}
