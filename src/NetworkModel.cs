/*
 * Lazily created singleton that builds request URLs. serverURL holds a host with no scheme, so
 * getEndpoint and getRawEndpoint prefix http: in dev mode and https: otherwise, and only
 * getEndpoint adds v1/. The constructor calls setupEndpoints, which turns dev mode on, so the
 * instance starts on the dev server; toggleServerMode flips the mode and reselects the host.
 */
using UnityEngine;

public class NetworkModel
{
	private string serverURL = "//api.server.example/";

	private bool serverDev;

	private static NetworkModel instance;

	public static NetworkModel Instance => instance ?? (instance = new NetworkModel());

	private NetworkModel()
	{
		setupEndpoints();
	}

	public void selectServer(bool dev)
	{
		if (dev)
		{
			serverURL = "//dev.server.example/";
		}
		else
		{
			serverURL = "//api.server.example/";
		}
	}

	public string getWebsite(string endpoint = "")
	{
		return "http://www.website.example/" + endpoint;
	}

	public string getEndpoint(string action, bool https = false)
	{
		if (serverDev)
		{
			return "http:" + serverURL + "v1/" + action;
		}
		return "https:" + serverURL + "v1/" + action;
	}

	public string getRawEndpoint(string action, bool https = false)
	{
		if (serverDev)
		{
			return "http:" + serverURL + action;
		}
		return "https:" + serverURL + action;
	}

	public string getImgEndpoint(string img)
	{
		return "http://images.cdn.example/" + img;
	}

	public string getProfileEndpoint(string url)
	{
		return "http://images.cdn.example/" + url;
	}

	public void setupEndpoints()
	{
		serverDev = true;
		selectServer(serverDev);
	}

	public void toggleServerMode()
	{
		serverDev = !serverDev;
		selectServer(serverDev);
	}
}
