/*
 * Spawns a fin object from a prefab at the spawn point and hands its MegalodonController the speed
 * and the spawn and target positions, so that controller moves it. StopEvent destroys the fin, and
 * eventActive blocks a second spawn while one is live.
 */
using UnityEngine;

public class Megalodon : RandomEvent {

	#region Editor variables
	[SerializeField] private Transform spawnPoint;
    [SerializeField] private Transform targetPoint;
    [SerializeField] private GameObject finPrefab;
	#endregion

	GameObject fin;

	[SerializeField]
	private float finMoveSpeed = 1;

    public Megalodon() {}

	#region Unity callback methods
	// Use this for initialization
	void Start () {
		eventActive = false;
	}
	
	// Update is called once per frame
	void Update () {
		
		// Pressing F starts the event by hand. The guard in StartEvent makes repeated presses
		// harmless.
		if(Input.GetKeyDown(KeyCode.F))
		{
			StartEvent();
		}
	}
	#endregion

	#region Public methods
	public override void StartEvent()
	{
		if (eventActive)
			return;
        eventActive = true;
		fin = Instantiate(finPrefab, spawnPoint.position,Quaternion.identity);
		fin.GetComponent<MegalodonController>().SetParameters(finMoveSpeed, spawnPoint.position, targetPoint.position);
		if(GameManager.Instance.cheatsOn)
			Debug.Log("Megalodon event started.");
	}

	public override void StopEvent()
	{
		if(fin != null)
		{
            eventActive = false;
			Destroy(fin.gameObject);
		}
	}
	#endregion
}
