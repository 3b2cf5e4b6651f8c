/*
 * Animates one drifting cloud with parallax over the scrolling map. Each frame it advances a
 * virtual worldPos diagonally at a random speed picked in Reset from the map's high or low range.
 * It subtracts the map's scroll offset, scales by a depth-based parallax ratio, and wraps the
 * result inside a screen-sized box. It also moves map.cameraTarget against the map offset. All
 * tuning values come from the Map found under the scroll panel in Start.
 */
using UnityEngine;
using System;
using TabTale;

public class MapCloud:MonoBehaviour
{
	private Transform mytransform;

	private float speed;
	private float minSpeed = 20;
	private float maxSpeed = 70;

	private float screenScale = 1;

	private float screenWrapWidth;
	private float screenWrapHeight;
	
	private UIScrollView mapScrollView;
	private Map map;

	/// <summary>
	/// farZ is the sky background's depth and nearZ the map's; their difference normalizes depth
	/// for parallax.
	/// </summary>
	private float farZ;
	private float nearZ;
	private float zSpan;
	
	private float maxParalax;

	private MeshRenderer renderer;
	
	public bool traveling;

	public Vector3 worldPos;

	public Vector3 perspPos;

	Vector3 initialMapPosition;
	GameObject cameraTarget;
	Vector3 initialCameraPosition;
	float wrapXFactor;
	float wrapYFactor;


	// Use this for initialization
	void Awake()
	{
		mytransform = this.transform;
		renderer = this.GetComponent<MeshRenderer>();
		traveling = true;
	}

	// Use this for initialization
	void Start()
	{
		mapScrollView = HQ.center.uiManager.mapScrollPanel.GetComponent<UIScrollView>();
		map = mapScrollView.transform.Find("map").GetComponent<Map>();
		farZ = map.transform.parent.parent.Find("SkyPanel").Find("skyBg").transform.position.z;
		nearZ = map.transform.position.z;

		zSpan = farZ - nearZ;

		// Clouds in front of the map (z below nearZ) use the high-cloud maximum.
		maxParalax = this.transform.position.z < nearZ ? map.maxParalaxHighClouds : map.maxParalaxLowClouds;

		wrapXFactor = map.cloudWrapXFactor;
		wrapYFactor = map.cloudWrapYFactor;


		initialMapPosition = map.transform.position;
		cameraTarget = map.cameraTarget;
		// Half-extents of the wrap box, in the cloud's local units.
		screenWrapWidth = wrapXFactor * Screen.width;
		screenWrapHeight = wrapYFactor * Screen.height;

		initialCameraPosition = cameraTarget.transform.position;
		Reset ();
	}

	/// <summary>
	/// Keeps the current local position as the starting worldPos; speed is only chosen while
	/// traveling.
	/// </summary>
	void Reset()
	{


		float localX = mytransform.localPosition.x;
		float localY = mytransform.localPosition.y;

		if (traveling)
		{
			if (this.transform.position.z < nearZ)
			{
				speed = UnityEngine.Random.Range(map.minSpeedHighClouds, map.maxSpeedHighClouds);
			}
			else
			{
				speed = UnityEngine.Random.Range(map.minSpeedLowClouds, map.maxSpeedLowClouds);
			}

		}

		worldPos = new Vector3(localX, localY, mytransform.localPosition.z);
	}
	
	// Update is called once per frame
	void Update()
	{

        if (traveling)
        {
            // Equal steps on both axes move the cloud diagonally toward +x and -y.
            worldPos.x += speed * Time.deltaTime;
            worldPos.y -= speed * Time.deltaTime;
        }

        if (HQ.center.uiManager == null || HQ.center.uiManager.uiCamera == null)
        {
            return;
        }
		// How far the map has scrolled since Start.
		Vector3 offset = initialMapPosition - map.transform.position;

		cameraTarget.transform.position = initialCameraPosition - offset;
		
		//move the cloud with the map:
		float zFactor = (farZ - mytransform.position.z) / zSpan;

		// zFactor is 0 at the sky's depth and 1 at the map's, so the ratio moves from
		// minParalaxLowClouds to maxParalax. Example: 0.5 and 1.0 at half depth give 0.75.
		float paralaxRatio = map.minParalaxLowClouds + zFactor * (maxParalax - map.minParalaxLowClouds);

		perspPos = new Vector3(paralaxRatio * (worldPos.x - offset.x), paralaxRatio * (worldPos.y - offset.y), worldPos.z);

		if (perspPos.x < -screenWrapWidth)
		{
			// Carries the overshoot over to the other side: at a limit of 600, a cloud at -620 wraps
			// to 580. worldPos is solved back so the next frame continues from there.
			perspPos.x = screenWrapWidth - (-screenWrapWidth - perspPos.x);
			worldPos.x= perspPos.x / paralaxRatio + offset.x;
		}
		else if (perspPos.x > screenWrapWidth)
		{
			perspPos.x = -screenWrapWidth + (perspPos.x - screenWrapWidth);
			worldPos.x = perspPos.x / paralaxRatio + offset.x;
		}

		// Same wrap as for x, using the height limit.
		if (perspPos.y < -screenWrapHeight)
		{
			perspPos.y = screenWrapHeight - (-screenWrapHeight - perspPos.y);
			worldPos.y = perspPos.y / paralaxRatio + offset.y;
		}
		else if (perspPos.y > screenWrapHeight)
		{
			perspPos.y = -screenWrapHeight + (perspPos.y - screenWrapHeight);
			worldPos.y = perspPos.y / paralaxRatio + offset.y;
		}
		

		mytransform.localPosition = perspPos;
	}

	
}
