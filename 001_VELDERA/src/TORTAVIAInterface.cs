/*
 * Receives the native AR module's callbacks and turns them into scene and UI actions. Recognition
 * results are converted to Unity matrices and either passed to the layout editor or used once to
 * place and anchor RecognitionManager's root. Status, sensor and tracking codes become tips. Pose
 * updates fill a 14-joint cache that visibleObject reads to move showGameObject to the right
 * wrist, and visibleObject2 moves it back to originObject. The static openIdentify and relo are
 * shared with MainController: tracking failures clear openIdentify, and MainController's distance
 * check sets it again.
 */
using VELDERA;
using common;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.XR.ARFoundation;

/// <summary>
/// Receives recognition, status, sensor, pose and image callbacks; MainController creates it and
/// registers it with veldeRaInterface.
/// </summary>
public class TORTAVIAInterface : IZTEARCallback
{
    public LayoutInterface layoutInterface;
    public GameObject showGameObject;
    public move moveScript;
    public GameObject originObject;

    /// <summary>
    /// World position visibleObject last sent the button to. visibleObject2 moves the button back
    /// only while it is still there.
    /// </summary>
    private Vector3 hand;
	public bool open = false;
    private bool isDetectionSuccess = false;
    /// <summary>
    /// Filled with 14 joints on the first onUpdatePose. Until then it is empty, and visibleObject's
    /// index 4 lookup throws.
    /// </summary>
    private List<PoseBean> poseList = new List<PoseBean>();
    private int INDEX_RIGHT_WRIST = 4; // 右手腕

    public static int relo = 0;
    public static bool wz = false;
    /// <summary>
    /// A result is applied only while this is true. Tracking codes 3 to 5 clear it, and codes 0 to
    /// 2 and MainController's distance check set it again.
    /// </summary>
    public static bool openIdentify = true;
    /// <summary>
    /// In the layout editor (layoutInterface set) every result goes to the layout. Otherwise ignored
    /// unless the AR recognition panel is current, so late results cannot move the root after leaving it.
    /// </summary>
    public void onRecognitionCallback(ResponseRecognitionBean recResult)
    {
        // cameraPose is split on whitespace. Repeated spaces leave empty entries, which
        // getMatrixByString cannot parse.
        if (layoutInterface != null) layoutInterface.UpdateCameraTransform(getMatrix(recResult.rtMatrix), getMatrixByString(recResult.cameraPose.Split()));
        if (layoutInterface != null || GameManagerRebuild.Instance.currentPanel != PanelSceneType.ArRecognition)
            return;
        Matrix4x4 pose = getMatrix(recResult.rtMatrix);
        Debug.Log("onRecognitionCallback  算法矩陣解析成功");
        Matrix4x4 hitPose = getMatrixByString(recResult.cameraPose.Split());
        Debug.Log("onRecognitionCallback  緩存矩陣解析成功");
        // Only the first result after RecognitionSuccess is cleared is applied. Later results are
        // ignored until something outside this class clears it.
        if (RecognitionManager.Instance.RecognitionSuccess == false&&openIdentify)
        {
            RecognitionManager.Instance.RecognitionSuccess = true;
            TipPanel_Text.Instance.TipCreate_Text_auto("识别成功", TipType_text.Tip_Text_Auto1);
            RecognitionManager.Instance.stopRecognition();
            RecognitionManager.Instance.PrintRespResult(recResult);
            Debug.Log("onRecognitionCallback  設置編排節點");
            RecognitionManager.Instance.UpdateCameraTransform(pose, hitPose);
            GameObject rootObject = RecognitionManager.Instance.Root.gameObject;
            // The old anchor is removed at once and a new one added so the anchor is taken at the
            // root's new pose, not the pose it had before.
            ARAnchor oldAnchor = rootObject.GetComponent<ARAnchor>();
            if (oldAnchor != null)
            {
                UnityEngine.Object.DestroyImmediate(oldAnchor);
            }
            rootObject.AddComponent<ARAnchor>();
            // MainController compares later camera distances against this value to decide when to
            // reopen identification.
            var dis = (GameManagerRebuild.Instance.ARCamera.transform.position - rootObject.transform.position).magnitude;
            MainController.Instance.setValues(dis, rootObject.transform);
        }
    }

    public void onStatusCallback(StatusBean bean)
    {
        // Both substring checks run on every message, so one naming both actions triggers both.
        if (bean.message.Contains("sendImageToServer"))
        {
            if (bean.status)
            {
                TipPanel_Text.Instance.TipCreate_Text_auto("上传成功", TipType_text.Tip_Text_Auto1);
            }
            else
            {
                TipPanel_Text.Instance.TipCreate_Text_auto("上传失败", TipType_text.Tip_Text_Auto1);
            }
        }
        if (bean.message.Contains("startRecognitionNative"))
        {
            RecognitionManager.Instance.StartRecognitionSuccessEvent(bean.status);
        }

    }

    public void onSensorCallback(string status)
    {
            // With wz off, the "wz" tip is always collected. With wz on, only "1" creates it, "-1"
            // and "0" collect it, and other strings do nothing.
            if(wz)
            {
                if (status == "-1")
                {
                    TipPanel_Text.Instance.TipCollect_Text_manual("wz");
                }
                else if (status == "0")
                {
                    TipPanel_Text.Instance.TipCollect_Text_manual("wz");
                }
                else if (status == "1")
                {
                    TipPanel_Text.Instance.TipCreate_Text_manual("wz", "相机方向不正确", TipType_text.Tip_Text_manual1);
                }
            }
            else
            {
                TipPanel_Text.Instance.TipCollect_Text_manual("wz");
            }
    }


    public void onPoseDetectSuccess(string poseIndex)
    {
        Debug.Log("poseIndex:" + poseIndex);
        // Int32.Parse throws on a string that is not an integer. Codes 0 and 1 move the button to
        // the wrist, 2 moves it back, and every other code does nothing.
        switch (Int32.Parse(poseIndex))
        {
            case -1:
                break;
            case 0:
                visibleObject();
                break;
            case 1:
                visibleObject();
                break;
            case 2:
                visibleObject2();
                break;
            default:
                break;
        }
    }

    public void onPoseDetectFail()
    {
    }

    public void onUpdatePose(PoseInfo poseInfo)
    {
        Debug.Log("onUpdatePose Unity");
        // Joints are copied by index, so entries past the incoming length keep their old values.
        // More than 14 incoming entries throws.
        if (poseList.Count == 0)
        {
            //初始化14个关节点
            for (int i = 0; i < 14; ++i)
            {
                PoseBean bean = new PoseBean();
                bean.x = 0;
                bean.y = 0;
                poseList.Add(bean);
            }
        }
        for (int i = 0; i < poseInfo.poseList.Length; i++)
        {
            poseList[i].x = poseInfo.poseList[i].x;
            poseList[i].y = poseInfo.poseList[i].y;
        }
    }
    /// <summary>
    /// 图片回调
    /// </summary>
    /// <param name="filePath"></param>
    public void onImagePathCallBack(string filePath)
    {
        Debug.LogError("图片回调(mainController):地址" + filePath);
        GameManagerRebuild.Instance.delegate_TakePhotoComplete(filePath);
    }



    //手势识别，按钮出现
    public void visibleObject()
    {

        Debug.Log("showGameObject:" + showGameObject.transform.position);
        Debug.Log("originObject:" + originObject.transform.position);
        showGameObject.SetActive(true);
        // The button moves only while it rests within 1 unit of originObject, so it is not moved
        // again while it is already at the hand.
        if (Vector3.Distance(showGameObject.transform.position, originObject.transform.position) < 1)
        {
            // Wrist coordinates on a 0 to 96 grid are scaled to pixels, with y taken from the
            // opposite edge. On a 1080 by 1920 screen, x 48 and y 24 give 540 and 1440.
            float x = (Screen.width * poseList[INDEX_RIGHT_WRIST].x) / 96f;
            float y = (Screen.height * (96f - poseList[INDEX_RIGHT_WRIST].y)) / 96f;
            // The screen depth is the distance in front of the camera: 3 units.
            float z = 3;
            Vector3 targetPos = Camera.main.ScreenToWorldPoint(new Vector3(x, y, z));

            hand = targetPos;
            moveScript.moveto(showGameObject, originObject.transform.position, targetPos, false);
        }
    }

    //手势识别，按钮消失
    public void invisibleObject()
    {
        showGameObject.SetActive(false);
    }



    //手势识别，按钮移动
    public void visibleObject2()
    {
        // Unity's Vector3 == tolerates tiny float differences, but the button must still be where
        // visibleObject put it.
        if (showGameObject.transform.position == hand)
        {
            moveScript.moveto(showGameObject, hand, originObject.transform.position, true);
        }
    }


    public void onTrackingFailReason(int failCode)
    {
        // Acts only while wz is set and recognition has not yet succeeded. Codes 3 to 5 show a
        // reason and block identification, 0 to 2 collect the tip and allow it, and other codes
        // only collect the tip.
        if ((wz && !RecognitionManager.Instance.RecognitionSuccess))
        {
            switch (failCode)
            {
                case 0:
                case 1:
                case 2:
                    TipPanel_Text.Instance.TipCollect_Text_manual("Tracking");
                    TORTAVIAInterface.openIdentify = true;
                    break;
                case 3:
                    TipPanel_Text.Instance.TipCreate_Text_manual("Tracking", "光照不足", TipType_text.Tip_Text_manual1);
                    TORTAVIAInterface.openIdentify = false;
                    TORTAVIAInterface.relo = 0;
                    break;
                case 4:
                    TipPanel_Text.Instance.TipCreate_Text_manual("Tracking", "纹理特征不足", TipType_text.Tip_Text_manual1);
                    TORTAVIAInterface.openIdentify = false;
                    TORTAVIAInterface.relo = 0;
                    break;
                case 5:
                    TipPanel_Text.Instance.TipCreate_Text_manual("Tracking", "移动太快", TipType_text.Tip_Text_manual1);
                    TORTAVIAInterface.openIdentify = false;
                    TORTAVIAInterface.relo = 0;
                    break;
                default:
                    TipPanel_Text.Instance.TipCollect_Text_manual("Tracking");
                    break;
            }
        }
    }


    /// <summary>
    /// 矩陣
    /// </summary>
    /// <param name="mat"></param>
    /// <returns></returns>
    private Matrix4x4 getMatrix(float[] mat)
    {
        Matrix4x4 m44 = Matrix4x4.identity;
        Debug.Log("mat.Length" + mat.Length.ToString());
        // Any other length returns the identity matrix unchanged.
        if (mat.Length == 16)
        {
            // Element i goes to row i / 4 and column i % 4, so mat[7] becomes m13.
            m44.m00 = mat[0];
            m44.m01 = mat[1];
            m44.m02 = mat[2];
            m44.m03 = mat[3];

            m44.m10 = mat[4];
            m44.m11 = mat[5];
            m44.m12 = mat[6];
            m44.m13 = mat[7];

            m44.m20 = mat[8];
            m44.m21 = mat[9];
            m44.m22 = mat[10];
            m44.m23 = mat[11];

            m44.m30 = mat[12];
            m44.m31 = mat[13];
            m44.m32 = mat[14];
            m44.m33 = mat[15];
            Matrix4x4 yto = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f, -1f, 1f));
            Matrix4x4 zto = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1f, 1f, -1f));
            // zto on the left negates row 2 and yto on the right negates column 1. So m23 of 2
            // becomes -2, m11 of 1 becomes -1, and m21 flips twice and keeps its sign.
            m44 = zto * m44 * yto;
        }
        return m44;
    }

    /// <summary>
    /// 矩阵
    /// </summary>
    /// <param name="mat"></param>
    /// <returns></returns>
    private Matrix4x4 getMatrixByString(string[] mat)
    {
        // All 16 entries are overwritten, so the identity start never survives.
        Matrix4x4 m44 = Matrix4x4.identity;
        // Throws if fewer than 16 values are present or one is not a float. The numbers are read
        // with a decimal point whatever the device locale.
        m44.m00 = float.Parse(mat[0], CultureInfo.InvariantCulture);
        m44.m01 = float.Parse(mat[1], CultureInfo.InvariantCulture);
        m44.m02 = float.Parse(mat[2], CultureInfo.InvariantCulture);
        m44.m03 = float.Parse(mat[3], CultureInfo.InvariantCulture);

        m44.m10 = float.Parse(mat[4], CultureInfo.InvariantCulture);
        m44.m11 = float.Parse(mat[5], CultureInfo.InvariantCulture);
        m44.m12 = float.Parse(mat[6], CultureInfo.InvariantCulture);
        m44.m13 = float.Parse(mat[7], CultureInfo.InvariantCulture);

        m44.m20 = float.Parse(mat[8], CultureInfo.InvariantCulture);
        m44.m21 = float.Parse(mat[9], CultureInfo.InvariantCulture);
        m44.m22 = float.Parse(mat[10], CultureInfo.InvariantCulture);
        m44.m23 = float.Parse(mat[11], CultureInfo.InvariantCulture);

        m44.m30 = float.Parse(mat[12], CultureInfo.InvariantCulture);
        m44.m31 = float.Parse(mat[13], CultureInfo.InvariantCulture);
        m44.m32 = float.Parse(mat[14], CultureInfo.InvariantCulture);
        m44.m33 = float.Parse(mat[15], CultureInfo.InvariantCulture);
        return m44;
    }
}
