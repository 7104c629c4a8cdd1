using UnityEngine;

/// <summary>
/// Tracks one finger at a time inside touchZone. Zones are in GameSetup's resolution with the
/// origin at the bottom left, matching touch positions.
/// </summary>
public class TouchScroll : MonoBehaviour
{
    //Variables de zonas
    public Rect touchZone = new Rect(0, 0, 0, 0);
    public Rect[] noTouchZone;

    //Variables de control
    public Vector2 position;
    private Vector2 lastPosition;
    private Vector2 desplazamiento;
    
    public int lastFingerId = -1;

    private Vector2 resolucion;

    private float cantidadMovimiento;

    private float tiempoMantiene;

    private bool excava;

    private bool click;

    private float proporcion;

    public bool DEBUG;
    // Use this for initialization
    void Start()
    {
        ResetJoystick();

        resolucion.x = GameSetup.ResolutionX;
        resolucion.y = GameSetup.ResolutionY;

        // Screen pixels per resolution unit, used to scale the pixel movement thresholds. A screen
        // 1920 wide over resolution 960 gives 2, so a tap allows under 4 px of movement and a dig
        // under 11 px.
        proporcion = Screen.width / resolucion.x;

    }

    // Update is called once per frame
    void Update()
    {
        //Recorremos todos los evento de toque
        int count = Input.touchCount;
        for (int i = 0; i < count; i++)
        {
            //obtenemos el toque actual
            Touch touch = Input.GetTouch(i);
            bool toqueDentro = false;

            Vector2 posicion = redimencionar(touch.position);
            Vector2 posicionDelta = touch.deltaPosition;

            bool noTocando = false;
            // noTouchZone must not be null; a touch in any of these zones counts as outside
            // touchZone.
            for (int j = 0; j < noTouchZone.Length; j++)
            {
                if (!noTocando && noTouchZone[j].Contains(posicion))
                    noTocando = true;
            }

            //verificamos dentro del rango de posición para no romper los botones
            if (touchZone.Contains(posicion) && !noTocando)
                toqueDentro = true;

            //guardamos el id del toque que entró
            if (toqueDentro && (lastFingerId == -1))
            {
                // Only a free tracker (-1) takes a new finger, so a second finger is ignored while
                // the first is held.
                lastFingerId = touch.fingerId;

                //Reseteamos los valores que nos ofrecen información sobre el tiempo y movimientos.
                tiempoMantiene = 0;
                cantidadMovimiento = 0;
            }

            //si hemos dejado de tocar con el dedo, reseteamos
            if (!toqueDentro && (lastFingerId == touch.fingerId))
                ResetJoystick();

            //la posición se da cuando el toque que inició sigue ahí
            if (lastFingerId == touch.fingerId)
            {
                //Guardamos el tiempo en que estamos manteniendo tocado el botón para detectar el mantenimiento o no.
                tiempoMantiene += Time.deltaTime;

                desplazamiento = posicionDelta;

                cantidadMovimiento += desplazamiento.magnitude;

                // Raw screen pixels; getPositionRedimecionada gives resolution units.
                position = touch.position;
                if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                {

                    // A tap needs under 0.4 s held and movement, summed over every frame, under 2
                    // × proporcion pixels.
                    if ((tiempoMantiene < 0.4f && cantidadMovimiento < 2 * proporcion))
                    {
                        lastPosition = position;
                        click = true;
                    }
                    else
                    {
                        click = false;
                    }
                    
                    ResetJoystick();
                }
            }
        }

        //Si no hay toques reseteamos las variables
        if (count == 0)
        {
            ResetJoystick();
        }
    }

    //Redimencionar una posición para la resolución adecuada
    private Vector2 redimencionar(Vector2 posicion)
    {
        Vector2 nuevaPos;
        float proporcionX, proporcionY;

        proporcionX = resolucion.x / Screen.width;
        proporcionY = resolucion.y / Screen.height;

        nuevaPos.x = posicion.x * proporcionX;
        nuevaPos.y = posicion.y * proporcionY;

        return nuevaPos;
    }

    private void ResetJoystick()
    {
        lastFingerId = -1;
        tiempoMantiene = 0;
        cantidadMovimiento = 0f;
        excava = false;

        position = Vector2.zero;
        desplazamiento = Vector2.zero;
    }

    public Vector2 getPosition()
    {
        return position;
    }

    public Vector2 getPositionRedimecionada()
    {
        return redimencionar(position);
    }

    public Vector2 getClickPosition()
    {
        return lastPosition;
    }

    public Vector2 getDesplazamiento()
    {
        return redimencionar(desplazamiento);
    }

    public bool getExcavar()
    {
        // Once set, excava stays true until ResetJoystick, even if the finger then moves on.
        if (tiempoMantiene > 0.5f &&  cantidadMovimiento < 5.5 * proporcion)
        {
            excava = true;
        }
        return excava;
    }

    public bool getClick()
    {
        // Reading clears the flag, so each tap is reported once.
        bool temp = click;
        click = false;
        return temp;
    }

    public bool getPressed()
    {
        // A touch exactly at pixel (0,0) reads as not pressed.
        return position != Vector2.zero;
    }

    void OnGUI()
    {
        if (DEBUG)
        {
            GameSetup.RedimensionarGUI();

            Rect touchRealZone = touchZone;
            // GUI coordinates start at the top. Zone y 0 and height 100 with ResolutionY 480 draws
            // at y 380.
            touchRealZone.y = GameSetup.ResolutionY - touchRealZone.y - touchRealZone.height;
            GUI.Box(touchRealZone, "touch");

            for (int i = 0; i < noTouchZone.Length; i++)
            {
                touchRealZone = noTouchZone[i];
                touchRealZone.y = GameSetup.ResolutionY - touchRealZone.y - touchRealZone.height;
                GUI.Box(touchRealZone, i.ToString());
            }
        }
    }
}
