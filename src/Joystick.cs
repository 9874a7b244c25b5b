using UnityEngine;
using UnityEngine.UI;

public class Boundary
{
    public Vector2 min = Vector2.zero;
    public Vector2 max = Vector2.zero;
}

public class Joystick : MonoBehaviour
{
    public bool normalize;

    //  Touch Area
    public Rect touchzoneRelPos = new Rect(0.25f, 1.0f, 0.5f, 1.0f);  // Right where we put our fingers
    private Rect touchzoneInset = new Rect(-100, -100, 200, 200);  // Right where we put our fingers

    public int touchzoneMaxMoveX = 200;  // Maximum distance, the finger calm travel
    public int touchzoneMaxMoveY = 200;  // Maximum distance, the finger calm travel
    public bool fixedStickPosition = true;  // Lock the Joystick to its position, allows to precise tuning
    public bool centerAtTouch = true;  // No fixed position, let the joystick follow the users finger (dynamic position)

    public Vector2 deadZone = Vector2.zero;

    // Joystick
    public int stickMoveX = 150;  // Size of the Joystick Button for the PoP
    public int stickMoveY = 150;  // Size of the Joystick Button for the PoP

    public bool centerX = true;  // Continue to center X- and Y-Position
    public bool centerY = true;

    public bool lockX;
    public bool lockY;

    public float startX = 0.0f;  // no centering Point for X-axis
    public float startY = -1f;  // no centering Point for Y-axis

    public float gravityX = 1f;  // [um so viel zentiert] to neutral position on x-axis
    public float gravityY = 1f;  // [um so viel zentiert] to neutral position on y-axis

    public float timeX = 2f;  // [3] back to x-center after timeX seconds  
    public float timeY = 2f;  // [1.5] force back to y-center after timeY seconds

    private int lastFingerId = -1;  // Finger last used for this joystick
    private float firstDeltaTime = 0.5f;  // small time slice moving from start position

    public Vector2 position;  // [-1, 1] in x,y

    private Vector2 positionLeft;
    private Vector2 fingerDownPos;

    private float fingerDownTime;

    private GUITexture gui; // Joystick Image
    private Rect guiInset; // Joystick Size
    private Vector2 guiCenter;  // Gui Button Center Position [x/2 + xOffset, y/2 + yOffset]

    private Vector3 tmpv3;
    private Rect tmprect;
    private Color tmpclr;

    private Controller ctl;
    private Context ctx;
    private float one1 = 1;

    public int xChannel = 1; // joystick x channel 1=aileron 4=rudder 5=yaw 
    public int yChannel = 2; // joystick y channel 2=elevator 3=throttle

    private Vector2 touchPos2;
    private Vector2 touchPos1;
    private Vector2 touchPosOld;
    private float flagX;
    private float flagY;
    private float diagSize = 5;
    private float time1x;
    private float time1y;
    private float myTouch;

    public void Start()
    {
        gui = (GUITexture)GetComponent(typeof(GUITexture));
        if (gui != null) {
            guiInset = gui.pixelInset;
        }

        Rect r = guiInset;
        r.x = guiCenter.x + guiInset.x;
        r.y = guiCenter.y + guiInset.y;
        gui.pixelInset = r;

        // Position the joystick button depending on its position in the gui-coordinate-system
        guiCenter.x = transform.position.x * Screen.width;   // Screen-Coordinate to Guisize
        guiCenter.y = transform.position.y * Screen.height;  // Screen-Coordinate to Guisize

        transform.position = transform.position * 0;  // Setting [x,y] = [0,0]

        ctx = Context.getContext();
        diagSize = getDiagSize();

        setTouchSizes();

        // Start screen position
        if (centerX)
        {
            position.x = 0;
        }
        else
        {
            position.x = startX;
        }

        if (centerY)
        {
            position.y = 0;
        }
        else
        {
            position.y = startY;
        }
        gui.pixelInset = r; // duplicate. found it didnot workl earlier but does now
    }

    private void setTouchSizes()
    {
        float v1 = 0.4f;
        if (diagSize < 6f)
        {
            v1 = 0.5f;
        }
        else
        {
            v1 = 0.3f;
        }

        float v = 1.0f;
        if (ctx != null)
        {
            if (ctx.curTouch == 1)
            {
                v = 1.0f;
            }
            if (ctx.curTouch == 2)
            {
                v = 0.66f;
            }
            if (ctx.curTouch == 3)
            {
                v = 0.33f;
            }
            if (ctx.fixedTouch == 1)
            {
                fixedStickPosition = false;
            }
            if (ctx.fixedTouch == 2)
            {
                fixedStickPosition = true;
            }
        }
        v1 *= v;
        touchzoneMaxMoveX = (int)(Screen.height * v1);
        touchzoneMaxMoveY = (int)(Screen.height * v1);

        stickMoveX = (int)((touchzoneMaxMoveX / 2) * 1.0f);
        stickMoveY = (int)((touchzoneMaxMoveY / 2) * 1.0f);

        touchzoneInset.width = touchzoneRelPos.width * Screen.width;
        touchzoneInset.height = touchzoneRelPos.height * Screen.height;
        touchzoneInset.x = touchzoneRelPos.x * Screen.width - touchzoneInset.width / 2;
        touchzoneInset.y = touchzoneRelPos.y * Screen.height - touchzoneInset.height / 2;
    }

    public float getDiagSize()
    {
        if (Screen.dpi <= 0.0f)
        {
            return 4.0f;
        }
        float v1 = Screen.width / Screen.dpi;
        float v2 = Screen.height / Screen.dpi;
        float v = Mathf.Sqrt( Mathf.Pow(v1,2) + Mathf.Pow(v2,2) );
        if (v < 4.0f) {
            return 4.0f;
        }
        return v;
    }

    public void Disable()
    {
        gameObject.active = false;
    }

    public void InitJoystick()
    {
        // Start screen position
        if (centerX)
        {
            position.x = 0;
        }
        else
        {
            position.x = startX;
        }

        if (centerY)
        {
            position.y = 0;
        }
        else
        {
            position.y = startY;
        }
    }

    public void ResetJoystick()
    {
        // Move the joystick to the center position
        if (centerX)
        {
            position.x = 0f;
        }

        if (centerY)
        {
            position.y = 0;
        }

        tmprect = guiInset;
        tmprect.x = guiCenter.x + position.x * stickMoveX + guiInset.x;
        tmprect.y = guiCenter.y + position.y * stickMoveY + guiInset.y;

        // How GUI-Texture is moved on Screen
        if (gui != null)
        {
            gui.pixelInset = tmprect;
        }

        lastFingerId = -1;
        positionLeft = position;
        fingerDownPos = Vector2.zero;
    }

    public bool IsFingerDown()
    {
        return (lastFingerId != -1);
    }

    // releases the given finger if it is latched
    public void LatchedFinger(int fingerId)
    {
        if (lastFingerId == fingerId)
        {
            ResetJoystick();
        }
    }

    // used for debug
    public void Update1()
    {
    }

    public void Update()
    {
        ctx = Context.getContext();
        if (ctx == null) {
            return;
        }
        if (ctx.ctl == null) {
            return;
        }

        gui.enabled = ctx.showControlSticks == 1;

        if (ctx.ctl.isLocked()) {
            return;
        }

        if (Context.noStart) {
            return; // tmp pause for android testinging
        }

        setTouchSizes();

        myTouch = 0;

        // How set finger in GUI Area
        int touchCount = Input.touchCount;

        bool found = false;
        for (int idx = 0; idx < touchCount; ++idx)
        {
            if (Input.GetTouch(idx).fingerId == lastFingerId)
                found = true;
        }
        if (!found)
        {
            time1x = 0;
            time1y = 0;
            ResetJoystick(); // reset finger if not present
            // Human resets the Joystick
        }
        touchPos2 = guiCenter;
        
        for (int i = 0; i < touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            touchPos2 = touch.position;

            if (touchzoneInset.Contains(touch.position))
            {
                // Latch the finger if it touches this joystick and no finger is latched.
                if (lastFingerId == -1)
                {
                    lastFingerId = touch.fingerId;
                    if (fixedStickPosition)
                    {
                        touchPos1.x = guiCenter.x;
                        touchPos1.y = guiCenter.y;
                    }
                    else
                    {
                        touchPos1.x = touch.position.x;
                        touchPos1.y = touch.position.y;
                    }
                    time1x = 0;
                    time1y = 0;
                }
            }

            if (lastFingerId == touch.fingerId)
            {
                // Joystick moves, if Finger is down
                touchPos2.x = Mathf.Clamp(touchPos2.x, touchPos1.x - touchzoneMaxMoveX, touchPos1.x + touchzoneMaxMoveX);
                touchPos2.y = Mathf.Clamp(touchPos2.y, touchPos1.y - touchzoneMaxMoveY, touchPos1.y + touchzoneMaxMoveY);
                position.x = (touchPos2.x - touchPos1.x) / (touchzoneMaxMoveX * 0.5f) + positionLeft.x; // relative to old joystick position
                position.y = (touchPos2.y - touchPos1.y) / (touchzoneMaxMoveY * 0.5f) + positionLeft.y; // relative to old joystick position


                // new code to ignore stop of finger on screen then moving again. tough on screen for a bit through position will
                // snap back to movement. adjust here.
                // Count inactivity time 
                time1x += Time.deltaTime;
                if (time1x > timeX)
                {
                    time1x = time1x;
                }

                time1y += Time.deltaTime;
                if (time1y > timeY)
                {
                    time1y = time1y;
                }

                // Look for changes in touchPos2 and flag
                flagX = 0;
                flagY = 0;
                float df = 0;
                if (touchPosOld.x > touchPos2.x + df && touchPos2.x >= touchPos1.x)
                {
                    flagX = 1;
                }
                if (touchPosOld.x < touchPos2.x - df && touchPos2.x <= touchPos1.x)
                {
                   flagX = 1;
                }
                if (touchPosOld.y > touchPos2.y + df && touchPos2.y >= touchPos1.y)
                {
                    flagY = 1;
                }
                if (touchPosOld.y < touchPos2.y - df && touchPos2.y <= touchPos1.y)
                {
                    flagY = 1;
                }


                if (timeX > 0 && flagX == 1)
                    {
                        touchPos1.x = touchPos2.x;  // treat as lowest position of joystick - force timeout cycle
                        touchPosOld.x = touchPos2.x;
                    }
                    if (timeY > 0 && flagY == 1)
                    {
                        touchPos1.y = touchPos2.y;  // treat as lowest position of joystick - force timeout cycle
                        touchPosOld.y = touchPos2.y;
                    }

                    // Update the position values as old Values
                    touchPosOld.x = touchPos2.x;
                    touchPosOld.y = touchPos2.y;



                    // How GUI-Texture is moved on Screen
                    tmprect = gui.pixelInset;

                    if (position.x > 1f)
                    {
                        position.x = 1f;
                    }
                    if (position.x < -1f)
                    {
                        position.x = -1f;
                    }

                    if (position.y > 1f)
                    {
                        position.y = 1f;
                    }
                    if (position.y < -1f)
                    {
                        position.y = -1f;
                    }

                    tmprect.x = guiCenter.x + (position.x * stickMoveX) + guiInset.x;
                    tmprect.y = guiCenter.y + (position.y * stickMoveY) + guiInset.y;
                        gui.pixelInset = tmprect;
                        myTouch = 1;
                }
        }

        // Used to manipulate the deadzone
        if (position.x > 1f)
        {
            position.x = 1f;
        }
        if (position.x < -1f)
        {
            position.x = -1f;
        }

        if (position.y > 1f)
        {
            position.y = 1f;
        }
        if (position.y < -1f)
        {
            position.y = -1f;
        }

        float odX = Mathf.Abs(position.x);
        float odY = Mathf.Abs(position.y);

        if (odX < deadZone.x)
            position.x = 0;
        else if (normalize)
            position.x = Mathf.Sign(position.x) * (odX - deadZone.x) / (1 - deadZone.x);

        if (odY < deadZone.y)
            position.y = 0;
        else if (normalize)
            position.y = Mathf.Sign(position.y) * (odY - deadZone.y) / (1 - deadZone.y);

        if (lockX)
            position.x = 0;
        if (lockY)
            position.y = 0;

        if (ctx.demoMode > 0 && ctx != null && ctx.ctl != null)
        {
            ctx.ctl.setAxis(xChannel, position.x);
            ctx.ctl.setAxis(yChannel, position.y);
        } else {
            if (ctx.getGX().getControlSource() == 0) // mouse only
            {
                if (ctx != null) {
                    if (ctx.ctl != null) {
                        ctx.ctl.setAxis(xChannel, position.x);
                        ctx.ctl.setAxis(yChannel, position.y);
                    }
                }
            }
            if (ctx.getGX().getControlSource() == 2) //  accel phone mode
            {
                if (ctx != null) {
                    if (ctx.ctl != null) {
                        if (xChannel == 4) // rudder only
                        {
                        ctx.ctl.setAxis(xChannel, position.x);
                        }
                        if (yChannel == 3) // throttle only
                        {
                        ctx.ctl.setAxis(yChannel, position.y);
                        }
                    }
                }
            }
        }
    }
}
