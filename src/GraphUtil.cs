/// <summary>
/// Facebook Graph queries; the picture query answers with the image itself.
/// </summary>
public static class GraphUtil {
	public static string GetPictureQuery( string facebookId, int width, int height ) {
		return "/" + facebookId + "/picture?width=" + width + "&height=" + height;
	}
}
