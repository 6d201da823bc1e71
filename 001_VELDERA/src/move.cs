using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class move : MonoBehaviour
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
    /// Places the model at the origin facing the destination, then glides it there over 5 seconds.
    /// </summary>
    public void moveto(GameObject model, Vector3 origin, Vector3 destination, bool setActive)
    {
        model.transform.position = origin;
        model.transform.LookAt(destination);
        StartCoroutine(MoveTo(model.transform, origin, destination, 5f, setActive)); //5s移动一次
    }

    IEnumerator MoveTo(Transform tr, Vector3 startPos, Vector3 pos, float time, bool setactive)    //transform,基点,终点,时间3/5s
    {
        float t = 0;
        while (true)
        {
            //计算当前耗费时间
            t += Time.deltaTime;
            //计算进度比
            float t1 = t / time;
            //t1: 0-> 1    移动方向从startPos到pos
            tr.position = Vector3.Lerp(startPos, pos, t1); //插值移动

            // Hiding happens only when the Lerp result equals pos exactly, which at t1 >= 1 it
            // does, since Lerp clamps t.
            if (setactive && tr.position == pos) //需要隐藏且已经走到终点
            {
                tr.gameObject.SetActive(false);
            }

            // Breaks in the same frame the end is reached, so the last position written is pos.
            if (t1 >= 1) //若已经到达位置
            {
                break;
            }
            yield return null;
        }
    }
}
