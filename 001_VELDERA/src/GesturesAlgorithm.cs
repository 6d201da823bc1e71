/*
 * Classifies right-arm poses from successive frames of 2D keypoints as a wave, a raise or a
 * put-down, and reports the result through the static actionType. isHandWave takes shoulder, elbow
 * and wrist coordinates from the point array and rejects frames where any of those x values is
 * near zero. checkRWave then compares heights and the elbow angle from calculateVectorRadian.
 * Counters and the previous wrist position live on the instance between calls, so frames must
 * reach one instance in order. Each gesture fires only after three consecutive qualifying frames,
 * and firing resets that gesture's counters.
 */
using UnityEngine;

public class GesturesAlgorithm : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Holds the code of the last detected gesture, taken from the constants below. It is static,
    /// so all instances share it, and it keeps its value through frames where nothing is detected.
    /// </summary>
    public static int actionType = -1;

    /// <summary>
    /// Wrist position from the previous frame that met the wave-start condition, used as the
    /// reference for the frame-to-frame movement tests.
    /// </summary>
    private float lastXWristRHand = 0;
    private float lastYWristRHand = 0;
    
    //手腕横向连续移动计数
    private int wristXContinueCountRWrist = 0;
    //手腕竖向连续移动计数
    private int wristYContinueCountRWrist = 0;

    //横向保持不动连续计数
    private int wristXKeepConstContinueR = 0;
    //竖向保持不动连续计数
    private int wristYKeepConstContinueR = 0;

    /// <summary>
    /// Stays false until a frame meets the start condition. That first frame only sets this flag
    /// and records the position, so movement comparisons begin with the second frame.
    /// </summary>
    private bool isWristRSetVal = false;

    //手部垂直放下计数
    private int handPutDownCount = 0;

    private static readonly int ACTIONTYPE_DEFAULT = -1;
    private static readonly int ACTIONTYPE_WAVE_RHAND = 0;
    private static readonly int ACTIONTYPE_RAISE_RHAND = 1;
    private static readonly int ACTIONTYPE_PUTDOWN_RHAND = 2;

    /// <summary>
    /// Row 0 of point holds x and row 1 holds y, and columns 2, 3 and 4 are read as shoulder, elbow
    /// and wrist. Returns true only when checkRWave reports one of the three gestures; the kind is
    /// in actionType.
    /// </summary>
    public bool isHandWave(float[,] point)
    {
        if (point == null)
        {
            return false;
        }

        float shoulderX = point[0, 2];
        float shoulderY = point[1, 2];

        float eblowX = point[0, 3];
        float eblowY = point[1, 3];

        float wristX = point[0, 4];
        float wristY = point[1, 4];

        // An x within ±0.001 of zero rejects the frame before any counters change, so such frames
        // neither advance nor reset a streak.
        if (shoulderX <= 0.001f && shoulderX >= -0.001f)
        {
            return false;
        }

        if (eblowX <= 0.001f && eblowX >= -0.001f)
        {
            return false;
        }

        if (wristX <= 0.001f && wristX >= -0.001f)
        {
            return false;
        }
        
        bool gestureDetected = checkRWave(wristX, wristY, eblowX, eblowY, shoulderX, shoulderY);
        if (gestureDetected)
        {
            return true;
        }

        return false;
    }

    /**
     * 计算两个向量夹角的弧度
     */
    private float calculateVectorRadian(float vectorAX, float vectorAY, float vectorBX, float vectorBY)
    {
        float angle = 0f;      //最终要求的夹角，不知道是度数还是弧度制，下面求解出来时是弧度制
         
        //求出点乘
        float dot = vectorAX * vectorBX + vectorAY * vectorBY;
 
        //求出向量的模
        float a = (float)(System.Math.Sqrt(vectorAX * vectorAX + vectorAY * vectorAY));
        float b = (float)(System.Math.Sqrt(vectorBX * vectorBX + vectorBY * vectorBY));
 
        // The result is acos of the normalized dot product, in the range 0 to π. For example,
        // A=(0,-10) and B=(10,0) give dot 0, cos 0 and an angle of about 1.571.
        float cos = dot / a / b;
        angle = (float)System.Math.Acos(cos);

        return angle;
    }

    private bool checkRWave(float wristX, float wristY, float eblowX, float eblowY, float shoulderX, float shoulderY)
    {

        float wristAndEblowDiffer = wristY - eblowY;

        float shoulderAndEblowDiffer = shoulderY - eblowY;

        Debug.Log("checkRWave wristX: " + wristX + ", " + wristY + ", " + eblowX + ", " + eblowY + ", " + shoulderX + ", " + shoulderY);
        Debug.Log("checkRWave wristAndEblowDiffer: " + wristAndEblowDiffer + ", shoulderAndEblowDiffer: " + shoulderAndEblowDiffer);

        //计算两个向量的角度，参考坐标为小象限面向屏幕，肘部为中心点
        var vectorAX = eblowX - wristX;
        var vectorAY = eblowY - wristY;

        var vectorBX = eblowX - shoulderX;
        var vectorBY = eblowY - shoulderY;
        var radian = calculateVectorRadian(vectorAX, vectorAY, vectorBX, vectorBY);
        Debug.Log("checkRWave radian: " + radian);

        /**
         * 规则1：如果手腕与肘部高度差大于5 且 肩膀与肘部高度差大于5，那么代表挥手开始
         */
        if (wristAndEblowDiffer < -5 && shoulderAndEblowDiffer < -5)
        {
            // Reached only when both wrist Y and shoulder Y are more than 5 below elbow Y. For
            // example, elbow 100, wrist 90 and shoulder 93 qualify.
            if (radian >= 0)
            {
                if (!isWristRSetVal)
                {
                    isWristRSetVal = true;
                }
                else
                {
                    Debug.Log("checkRWave shoulderY - wristY: " + (shoulderY - wristY));
                    /**
                     * 规则2：如果手腕与肩膀Y轴高度差不超过5 且 前后两帧X轴变化不小于2，那么代表挥手中
                     */
                    if (System.Math.Abs((shoulderY - wristY)) <= 5)
                    {
                        wristYContinueCountRWrist++ ;
                    }
                    else
                    {
                        wristYContinueCountRWrist = 0;
                    }

                    Debug.Log("checkRWave lastXWristRHand: " + lastXWristRHand + ", wristX: " + wristX + ", differ: " + (lastXWristRHand - wristX));
                    // The X tests overlap. Moving from 50 to 55 (a difference of 5) increments
                    // both this counter and the keep-still X counter, because 5 is at least 2 and
                    // at most 10.
                    if (System.Math.Abs(lastXWristRHand - wristX) >= 2)
                    {
                        wristXContinueCountRWrist++;
                    }
                    else
                    {
                        wristXContinueCountRWrist = 0;
                    }

                    /**
                     * 判断X、Y轴上是否保持不变
                     * 
                     * 只要前后两帧数值波动不超过10即认定为连续保持不变，计数加1
                     */
                    if (System.Math.Abs(wristY - lastYWristRHand) <= 10)
                    {
                        wristYKeepConstContinueR++;
                    }
                    else
                    {
                        wristYKeepConstContinueR = 0;
                    }

                    if (System.Math.Abs(wristX - lastXWristRHand) <= 10)
                    {
                        wristXKeepConstContinueR++;
                    }
                    else
                    {
                        wristXKeepConstContinueR = 0;
                    }

                    Debug.Log("checkRWave wristXContinueCountRWrist: " + wristXContinueCountRWrist + ", wristYContinueCountRWrist: " + wristYContinueCountRWrist);
                    // A wave needs three consecutive frames with the wrist level within 5 of the
                    // shoulder and moving at least 2 in X. It is checked before the raise, so it
                    // wins when both qualify. Only the wave counters are reset here.
                    if (wristXContinueCountRWrist >= 3 && wristYContinueCountRWrist >= 3)
                    {
                        wristXContinueCountRWrist = 0;
                        wristYContinueCountRWrist = 0;
                        isWristRSetVal = false;

                        actionType = ACTIONTYPE_WAVE_RHAND;
                        
                        Debug.Log("checkRWave &&&&&&&&&&&检测到挥手");

                        return true;
                    }

                    Debug.Log("checkRWave wristXKeepConstContinueR: " + wristXKeepConstContinueR + ", wristYKeepConstContinueR: " + wristYKeepConstContinueR);
                    // A raise needs the wrist to stay within 10 on both axes for three consecutive
                    // frames. Only this pair of counters is reset, so the wave counters keep their
                    // streaks.
                    if (wristXKeepConstContinueR >= 3 && wristYKeepConstContinueR >= 3)
                    {
                        wristXKeepConstContinueR = 0;
                        wristYKeepConstContinueR = 0;
                        isWristRSetVal = false;

                        actionType = ACTIONTYPE_RAISE_RHAND;

                        Debug.Log("checkRWave $$$$$$$$$$检测到抬手");

                        return true;
                    }
                }
                // This is skipped when a gesture fires. After a gesture, the cleared flag makes
                // the next qualifying frame record a fresh reference position.
                lastXWristRHand = wristX;
                lastYWristRHand = wristY;
            }
            else
            {
                Debug.Log("checkRWave return false-1");
                return false;
            }
        }

        // The put-down test runs when the start condition fails, or when it held but nothing
        // fired. In that second case wrist Y is below elbow Y, so the count is reset.
        Debug.Log("checkRWave wristY - eblowY: " + (wristY - eblowY) + ", handPutDownCount: " + handPutDownCount);
        if (wristY - eblowY >= 4.5f)
        {
            
            // Example: 2.7 radians is about 154.7°, which meets the 150° threshold for a nearly
            // straight arm.
            float degree = radian * Mathf.Rad2Deg;
            
            Debug.Log("checkRWave degree: " + degree);
            
            //单挥手是更加偏平
            if (degree >= 150)
            {
                //放下手处理
                handPutDownCount++;
                // Three consecutive frames with wrist Y at least 4.5 above elbow Y and an elbow
                // angle of at least 150° report a put-down. Any frame that breaks either test
                // resets the count.
                if (handPutDownCount >= 3)
                {
                    Debug.Log("checkRWave $$$$$$$$$$检测到放下手臂");

                    actionType = ACTIONTYPE_PUTDOWN_RHAND;
                    handPutDownCount = 0;
                    return true;
                }
            }
            else
            {
                handPutDownCount = 0;
            }
        }
        else
        {
            handPutDownCount = 0;
        }

        Debug.Log("checkRWave return false-2");

        return false;
    }
}
