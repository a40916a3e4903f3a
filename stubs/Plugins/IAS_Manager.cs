// Stands in for the IAS cross-promotion banners plug-in: a plain stand-in, not that code.

public class IAS_Manager {
	static IAS_Manager instance;
	public static IAS_Manager Instance {
		get {
			if (instance == null) instance = new IAS_Manager();
			return instance;
		}
	}

	public int bannerResets;

	public void ResetMainBanners() {
		bannerResets++;
	}
}
