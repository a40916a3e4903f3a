/*
 * Pooled effect that plays a scale wobble on a puff and then hands itself back to PoolManager,
 * plus static helpers that spawn puffs, cars and cones. resetPoolable, called both by
 * PoolManager.make and by doPuff, arms the timer and the animation state. Update then advances
 * that state each frame until the wobble finishes or m_puffTime runs out.
 */
using UnityEngine;

public class Puff : Poolable {

    bool _finished;
    public bool m_doesScale = true;
    public bool m_isSpinner;

    public bool m_rough = true;

    float _endTime;

    float _initialDistance;
    float _counter;
    bool _ticked;

    public float m_targetScale = 0.98f;

    public float m_startScale = 1;
    int _sign = 1;

    float _velo = 1f;


    public Renderer subObjectRenderer;

    public float m_puffTime = 20f;
	

	float _outScale = 1f;
    public float m_Speed = 4f;
	/// <summary>
	/// unMake only queues the object, so this can run again until PoolManager processes the queue;
	/// the queue ignores duplicates.
	/// </summary>
	void Update () {
        if (Time.time > _endTime)
        {

            PoolManager.unMake(gameObject);
        }
        else
        {
            if (m_doesScale)
            {

                if (m_isSpinner)
                {
                    _outScale += (2 * m_startScale - _outScale) * Time.deltaTime;
                    transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y + Time.deltaTime, 0);
                }


                if (!_finished)
                {

                    if (!_ticked)
                    {

                        // Phase one advances _counter by m_Speed degrees per frame, not per
                        // second; with m_Speed 4 it reaches 90 after 23 frames (92 clamped to 90).
                        _counter += m_Speed;
                        if (_counter > 90)
                        {
                            _ticked = true;
                            _counter = 90;
                            _velo = 10f * m_Speed;
                        }

                        // Cos falls from 1 to 0, so _outScale eases from m_startScale (target
                        // minus _initialDistance) to m_targetScale; with the defaults it goes from
                        // 1 to 0.98.
                        float cosOut = Mathf.Cos(_counter * Mathf.Deg2Rad);

                        float sv = cosOut * _initialDistance;
                        _outScale = m_targetScale - sv;

                    }
                    else
                    {

                        // Phase two runs one full cosine cycle from 90 to 450 degrees at twice the
                        // speed, swinging around m_targetScale with an amplitude that starts at 10
                        // times m_Speed and shrinks by 6% per frame; _sign picks the swing
                        // direction.
                        _counter += 2f * m_Speed;
                        _velo *= .94f;

                        _outScale = m_targetScale + (Mathf.Cos(_counter * Mathf.Deg2Rad)) * (_velo * _sign);

                        if (_counter >= 450)
                        {
                            _counter = 450;
                            _finished = true;
                        }


                    }
                    // Scale values are in hundredths, so an _outScale of 1 gives a localScale of
                    // 0.01.
                    transform.localScale = Vector3.one * _outScale * .01f;
                }
                else
                {
                    PoolManager.unMake(gameObject);
                }
            }
        }



	}

    public override void resetPoolable()
    {
        base.resetPoolable();

        _outScale = m_startScale;
        transform.localScale = Vector3.one * _outScale * .01f;

        _endTime = Time.time + m_puffTime;
        transform.eulerAngles = new Vector3(0, Random.value * 360, 0);

        _velo = 0;
        _counter = 0;


        // With the defaults this is 0.98 - 1 = -0.02, so _sign becomes -1 and m_rough keeps it;
        // with m_rough false it flips to 1.
        _initialDistance = m_targetScale - m_startScale;
        if (_initialDistance < 0)
        {
            _sign = -1;
        }
        else
        {
            _sign = 1;
        }
        if (!m_rough)
        {
            _sign *= -1;
        }
        _ticked = false;
        _finished = false;

    }


    static float rVal() { 
        // Offset per axis between -0.62 and 0.62.
        return((Random.value- .5f)*1.24f);
    }

    static Vector3 rVec() { 
        return(new Vector3(rVal(),rVal(),rVal()));
    }


    public static void makeManyPuffs(Vector3 inPos,bool red = false) { 
        for(int i = 0; i < 4; i++) {
            makePuff(inPos+rVec(),red);                
        }
    }

    public static void makePuff(Vector3 inPos,bool red = false)
    {
        
        // Passing red selects the puff_source_red prefab.
        GameObject puff = PoolManager.make("puff_source" + (red?"_red":string.Empty));
        puff.transform.position = inPos;
        
        puff.GetComponent<Puff>().doPuff(inPos);
    }


    public static void makeCar(Vector3 inPos, Vector3 inDirection, Vector3 inRotation, Material[] inMaterials)
    {

        // car_source is not in PoolManager's pooled names, so make always loads a new instance;
        // the prefab needs a Rigidbody for the velocity lines below.
        GameObject car = PoolManager.make("car_source");
        Puff p = car.GetComponent<Puff>();
        p.doPuff(inPos);
        p.subObjectRenderer.materials = inMaterials;
        car.transform.position = inPos;
        car.rigidbody.velocity = inDirection;
        car.rigidbody.angularVelocity = inRotation;
    }

    public static void makeCone(Vector3 inPos, Vector3 inDirection, Vector3 inRotation)
    {

        GameObject cone = PoolManager.make("cone_source");
        FlyingCone f = cone.GetComponent<FlyingCone>();
        f.doBlip(inPos, inDirection, inRotation);
    }

    public static void makePuffWide(Vector3 inPos, Vector3 inForwardVector)
    {

        GameObject puff = PoolManager.make("puff_spin_wide");
        puff.transform.position = inPos;
        puff.GetComponent<Puff>().doPuff(inPos);
        puff.transform.forward = inForwardVector;
    }
    public static void makePuffBus(Vector3 inPos, Quaternion inRotation)
    {
        for (int i = 0; i < 8; i++)
        {
            // rVec is doubled, so each of the 8 puffs lands within 1.24 of inPos on each axis.
            makePuff(inPos +(rVec()*2), false); 
        
        }
    }
    public void doPuff(Vector3 inPos)
    {
        resetPoolable();
    }
}
