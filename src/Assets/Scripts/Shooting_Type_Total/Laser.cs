using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(LineRenderer))]
public class Laser : MonoBehaviour
{
    public float length;											//Длинна луча
    public LineRenderer innerLR;									//Внутренний луч
    public LineRenderer outerLR;									//Внешний луч
    public LineRenderer indicatorLR;								//Индикатор
    public BoxCollider2D boxColl;									//Коллайдер
	
	//Laser Move To Emitter
	public Transform laserHolderStart;								//Дочерний объект для начальной точки лазера
	public Transform laserHolderEnd;								//Дочерний объект для конечной точки лазера
	
    private Material outerMat;										//Материал для луча	
    private float texOffset;										//Смещение луча для постоянного движения (эффект движущего света)
    public float textureOffsetIncrementVal = .02f;					//Шаг смещения текстуры за кадр
	
	//Laser Wall Hit
	public bool hitObstacle;										//Луч обрезается препятствиями
	public float lengthForHitObstacle = 100;						//Длинна луча
	
	//Angle Restriction
    public LookAtObject angleRestriction;

	/// <summary>
	/// Both beams are laid out in local space along +Y, from the origin to length. The collider is
	/// sized to the same span so the hit area matches the drawn beam.
	/// </summary>
	void Awake()
	{
		//Определение InnerLR
		innerLR.useWorldSpace = false;
		innerLR.SetPosition(0, Vector3.zero);
		innerLR.SetPosition(1, Vector3.up * length);
		innerLR.sortingLayerID = LevelController.SORTING_LAYER_OVER_PLAYER;
		innerLR.sortingOrder = 0;
		
		//Определение OuterLR
		outerLR.useWorldSpace = false;
		outerLR.SetPosition(0, Vector3.zero);
		outerLR.SetPosition(1, Vector3.up * length);
		outerLR.sortingLayerID = LevelController.SORTING_LAYER_OVER_PLAYER;
		outerLR.sortingOrder = 0;
		outerMat = outerLR.sharedMaterial;
		outerLR.gameObject.SetActive(true);
		
		//Определение IndicatorLR
		if (indicatorLR != null)
		{
            indicatorLR.sortingLayerID = LevelController.SORTING_LAYER_OVER_PLAYER;
            indicatorLR.sortingOrder = 0;
		}

		boxColl = GetComponent<BoxCollider2D>();
		boxColl.size = new Vector2(innerLR.startWidth, length);
		// The collider is centred halfway up the beam. For example, length 10 gives size (width,
		// 10) and offset (0, 5), which covers local Y from 0 to 10.
		boxColl.offset = new Vector2(0, length / 2);
		
        //Определение скорости вращения
        if (angleRestriction != null)
        {
            angleRestriction.turnSpeed = 4;
        }
		
		// This runs after the beams and collider have been sized, so they start at the inspector
		// length. They only take lengthForHitObstacle once LateUpdate raycasts.
		if(hitObstacle)
		{
			length = lengthForHitObstacle; // Длинна луча
		}
	}
	
    //Определение направления и скорости смещения луча
	void Update()
	{
		texOffset += textureOffsetIncrementVal;
		// Wrapping keeps the offset within -100..100 instead of growing forever. Both ends are
		// whole numbers of texture widths.
		if (texOffset > 100)
		{
			texOffset = -100;
		}
		// This edits the shared material, so every renderer using it scrolls in step.
		outerMat.SetTextureOffset("_MainTex", new Vector2(texOffset, 0));
	}
	
    //Обновление длины луча
	void LateUpdate()
	{
		updateLengthBasedOnHitObstacle();
	}
	
    //Определение длины луча
	public void updateLengthBasedOnHitObstacle()
	{
		if(hitObstacle)
		{
			// For a transform rotated only about Z, right × (-forward) is local up. For example,
			// (1,0,0) × (0,0,-1) = (0,1,0), the direction the beam is drawn along.
			RaycastHit2D ray = Physics2D.Raycast(transform.position,
								Vector3.Cross(transform.right, -transform.forward),         //3d version of cross in 2d
								length,
								LevelController.Instance.laserHitLayerMask);

			if(ray.collider != null)
			{
				float len = Vector2.Distance(transform.position, ray.point);                    //dist btw 2 points
				updateLength( len );
			}
			else
			{
				updateLength( length );
			}
		}
	}
	
	/// <summary>
	/// This moves the end point of every beam to local (0, len), resizes the collider the same way
	/// as in Awake, and moves the end holder to the tip.
	/// </summary>
	public void updateLength(float len)
	{
		//Обновляет длину ЛУЧА
		innerLR.SetPosition(1, new Vector3(0, len, 0));
		outerLR.SetPosition(1, new Vector3(0, len, 0));
		if (indicatorLR != null)
		{
			indicatorLR.SetPosition(1, new Vector3(0, len, 0));
		}
		if (boxColl != null)
		{
			boxColl.size = new Vector2(innerLR.startWidth, len);
			boxColl.offset = new Vector2(0, len / 2);
		}
		
		if(laserHolderEnd != null)
		{
	    	laserHolderEnd.localPosition = new Vector3(0, len, 0);
	    }
	}
}
