using UnityEngine;

public class SC_TurnLightOff : MonoBehaviour
{
	private Light lightRoom;
	private Color baseLightColor;

	[SerializeField] private GameObject generator;
	[SerializeField] private GameObject player;

	private bool isLightOn = true;

    public Collider generatorCollider;

    private void Start()
	{
		// Takes the first light found on this object or its children; space then toggles it
		// between blue and its starting color.
		lightRoom = transform.GetComponentInChildren<Light>();
		// This replaces any value set in the Inspector with this object's own collider.
		generatorCollider = transform.GetComponent<Collider>();

		baseLightColor = lightRoom.color;
	}
	private void Update()
	{
		if(Input.GetKeyDown("space"))
		{
			if(isLightOn)
			{
				lightRoom.color = Color.blue;
			}
			else
			{
				lightRoom.color = baseLightColor;
			}
			isLightOn = !isLightOn;
		}
	}
}
