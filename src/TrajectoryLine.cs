using UnityEngine;

/// <summary>
/// Shows the path a shell will fly: the children are laid along it, the last at the target.
/// After the shell is fired (StartFade) the line fades out and goes back to the pool.
/// </summary>
public class TrajectoryLine : MonoBehaviour
{
	public float fadeTime = 0.5f;
	private BallisticShellParameters shellParameters;
	private Renderer[] renderers;
	private bool fading;
	private float fade;

	void Awake()
	{
		renderers = GetComponentsInChildren<Renderer>();
	}

	void Start()
	{
		// A line taken from the pool again starts fully shown.
		StopFade();
	}

	public void SetShellParameters(BallisticShellParameters shellParameters)
	{
		this.shellParameters = shellParameters;
	}

	void StartFade()
	{
		fading = true;
		fade = 0;
	}

	public void StopFade()
	{
		fading = false;
		SetAlpha(1);
	}

	void Update()
	{
		if (fading)
		{
			fade += Time.deltaTime;
			SetAlpha(1 - fade / fadeTime);
			if (fade >= fadeTime)
			{
				fading = false;
				ObjectPoolManager.DestroyPooled(gameObject);
			}
			return;
		}
		if (shellParameters == null)
		{
			return;
		}
		Vector3 start = transform.position;
		int count = transform.childCount;
		for (int i = 0; i < count; i++)
		{
			float t = shellParameters.flightTime * (i + 1) / count;
			transform.GetChild(i).position = start + shellParameters.launchVelocity * t + Physics.gravity * (0.5f * t * t);
		}
	}

	private void SetAlpha(float alpha)
	{
		for (int i = 0; i < renderers.Length; i++)
		{
			Color color = renderers[i].material.color;
			color.a = alpha;
			renderers[i].material.color = color;
		}
	}
}
