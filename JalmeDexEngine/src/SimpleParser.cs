/*
 * Splits a string into tokens by greedy longest match against a list of rule words. parserWords
 * first builds a prefix tree of character nodes from the rules, then calls _parserWords repeatedly
 * to take one match from the current index. Characters that do not finish a rule word are emitted
 * one per token.
 */
using System.Collections.Generic;
using UnityEngine;


public class SimpleParser
{
    /// <summary>
    /// A tree node: c is the character code on the edge into this node, isEnd marks that a rule
    /// word ends here, and children are searched linearly.
    /// </summary>
    class CNode
    {
        public int c;
        public bool isEnd;
        public List<CNode> children;
        public CNode(int character)
        {
            c = character;
            children = new List<CNode>();
        }
    }


    /// <summary>
    /// Inserts word[idx..] under node, reusing a child with the same character or adding a new one.
    /// Rules "ab" and "ac" share the "a" node, and a duplicate rule just re-marks the same end.
    /// </summary>
    void buildTree(CNode node, string word, int idx)
    {
        if (node == null)
            return;
        if (idx >= word.Length)
        {
            node.isEnd = true;
            return;
        }
        int c = word[idx];
        idx++;
        for (int i = 0; i < node.children.Count; i++)
        {
            if (node.children[i].c == c)
            {
                buildTree(node.children[i], word, idx);
                return;
            }
        }
        node.children.Add(new CNode(c));
        buildTree(node.children[node.children.Count - 1], word, idx);
    }

    void debugLogWordList(List<string> result)
    {
        string str = "";
        for (int i = 0; i < result.Count; i++)
        {
            str += result[i];
            str += " ";
        }
        Debug.Log(str);
    }


    /// <summary>
    /// Logs the tree breadth-first, printing one line per node that lists its children's
    /// characters.
    /// </summary>
    void debugLogTree(CNode root)
    {       
        Queue<CNode> queue = new Queue<CNode>();
        queue.Enqueue(root);
        while (queue.Count > 0)
        {
            CNode node = queue.Dequeue();
            string str = "";
            for (int i = 0; i < node.children.Count; i++)
            {
                queue.Enqueue(node.children[i]);
                str += (char)node.children[i].c;
            }
            Debug.Log(str);
        }

    }

    /// <summary>
    /// Walks the tree from root along word starting at idx, for as long as a child matches, and
    /// gathers the matched characters in str. The walk becomes one token if it stops on a node that
    /// ends a rule or has no children; otherwise each matched character is its own token. There is
    /// no backtracking: with rules "ab" and "abcd", input "abce" yields "a", "b", "c" rather than
    /// "ab". Returns the new index, or -1 when idx is already at or past the end.
    /// </summary>
    int _parserWords(List<string> result, CNode root, string word, int idx)
    {
        if (idx >= word.Length)
        {
            return -1;
        }
        CNode node = root;
        int c = word[idx];
        string str = "";
        bool canAddNow = false;
        while (true)
        {
            bool find = false;
            for (int i = 0; i < node.children.Count; i++)
            {
                if (node.children[i].c == c)
                {
                    node = node.children[i];
                    find = true;
                    str += (char)c;
                    idx++;
                    break;
                }
            }
            // The walk stops on a mismatch or at the end of input. Matched characters have already
            // advanced idx, so a mismatched character is left for the next call.
            if (find == false || idx >= word.Length)
            {
                if (node.children.Count == 0 || node.isEnd)
                {
                    canAddNow = true;
                }
                break;
            }
            c = word[idx];
        }
        // If even the first character has no match, it is emitted alone and idx moves by one, so
        // every call makes progress.
        if (str == "")
        {
            str += (char)c;
            idx++;
        }
        if (canAddNow)
        {
            result.Add(str);
        }
        else
        {
            for (int i = 0; i < str.Length; i++)
            {
                result.Add(str[i].ToString());// 找不到单词，那就一个一个添加
            }
        }
        return idx;
    }

    /// <summary>
    /// Rules are inserted before the input is checked, and an empty or null input returns null
    /// rather than an empty list. With rules {"ab"} and input "abx", the result is ["ab", "x"].
    /// </summary>
    public List<string> parserWords(string words, List<string> rules)
    {
        CNode root = new CNode(0);
        for (int i = 0; i < rules.Count; i++)
        {
            buildTree(root, rules[i], 0);
        }
        if (string.IsNullOrEmpty(words))
            return null;
        int idx = 0;
        List<string> result = new List<string>();
        while (idx != -1 && idx < words.Length)
        {
            idx = _parserWords(result, root, words, idx);
        }
        return result;
    }
}
