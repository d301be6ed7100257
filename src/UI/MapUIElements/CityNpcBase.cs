/*
 * Walks a city NPC around a loop of patrol nodes and hides it during combat. OnEnable subscribes
 * to combat start and begins the patrol coroutine when nodes exist. Combat start stops the patrol,
 * subscribes to combat end and deactivates the object, which runs OnDisable and drops the
 * combat-start handler. Combat end unsubscribes itself and reactivates the object, so OnEnable
 * subscribes again and the patrol restarts from the first node.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CityNpcBase : NpcBase
{
    public CityNpcPatrolNode[] PatrolRoutes;

    private bool RunningPatrol = true;

    public void OnEnable()
    {
        EventManager.Instance.OnCombatStart += Instance_OnCombatStart;

        if (PatrolRoutes.Length != 0)
        {
            RunningPatrol = true;
            StartCoroutine(_runPatrol());
        }
        else
        {
            RunningPatrol = false;
        }
    }

    private IEnumerator _runPatrol()
    {
        // Snaps to the first node in x and y, keeping its own z.
        transform.position = new Vector3(PatrolRoutes[0].transform.position.x,
            PatrolRoutes[0].transform.position.y, transform.position.z);

        int curPatrolIndex = 0;
        while (RunningPatrol)
        {
            float pauseTime = 0.0f;
            // A node's PauseTimer holds the NPC there, idle, before it leaves for the next node.
            if (PatrolRoutes[curPatrolIndex].PauseTimer > 0)
            {
                GetComponentInChildren<Animator>().SetFloat("Speed", 0.0f);
                pauseTime = PatrolRoutes[curPatrolIndex].PauseTimer;
            }

            Vector2 oldPos = PatrolRoutes[curPatrolIndex].transform.position;
            // The index wraps, so three nodes are visited 0, 1, 2, 0 and so on.
            curPatrolIndex++;

            if (curPatrolIndex >= PatrolRoutes.Length)
            {
                curPatrolIndex = 0;
            }

            // Facing comes from the two nodes' x positions, with the x scale flipped when heading
            // left.
            if (PatrolRoutes[curPatrolIndex].transform.position.x >= oldPos.x) //Right
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                transform.localScale = new Vector3(-1, 1, 1);
            }

            if (pauseTime > 0)
            {
                yield return new WaitForSeconds(pauseTime);
            }

            GetComponentInChildren<Animator>().SetFloat("Speed", 1.0f);

            // Moves 200 units per second and counts the node as reached within 5 units.
            while (Vector2.Distance(PatrolRoutes[curPatrolIndex].transform.position, this.transform.position) 
                > 5 && RunningPatrol)
            {
                Vector2 t = Vector2.MoveTowards(this.transform.position, PatrolRoutes[curPatrolIndex].transform.position, 
                    Time.deltaTime * 200.0f);
                transform.position = new Vector3(t.x, t.y, transform.position.z);
                yield return null;
            }
        }

        GetComponentInChildren<Animator>().SetFloat("Speed", 0);

    }

    private void Instance_OnCombatStart()
    {
        RunningPatrol = false;
        EventManager.Instance.OnCombatEnd += Instance_OnCombatEnd;
        this.gameObject.SetActive(false);
    }

    private void Instance_OnCombatEnd(EndOfCombatReason reason)
    {
        EventManager.Instance.OnCombatEnd -= Instance_OnCombatEnd;
        this.gameObject.SetActive(true);
    }
    public void OnDisable()
    {
        EventManager.Instance.OnCombatStart -= Instance_OnCombatStart;
    }
}
