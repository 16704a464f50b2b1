using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using TELVOTROStatistics.Stats;
using GuiTemplates;
using ZedGraph;

namespace ChartLib.Elements {
    public class GenericRegressionLinePlot : LineChartPanel {
        protected DataSet regressionLinePlotData;
        protected DataSet[] pointsPlotData;

        public GenericRegressionLinePlot() : base(OneDataPointBehavior.ShowPoint) {
            Dock = System.Windows.Forms.DockStyle.Fill;
        }

        public GenericRegressionLinePlot(ARegression reg, double xStart, double xEnd, double? step = null, bool showRegressionData = true) : this() {
            setRegression(reg, xStart, xEnd, step,showRegressionData);
        }

        public void setRegression(ARegression reg, double xStart, double xEnd, double? step = null, bool showRegressionData = true) {
            clear();
            List<double> xValues = new List<double>();
            List<double> yValues = new List<double>();
            step = step == null ? (xEnd - xStart) /100 : step;
            double yMax = 0;
            for (double i = xStart; i <= xEnd; i += step.Value) {
                xValues.Add(i);
                double y =reg.predict(i);
                yValues.Add(y);
                yMax = Math.Max(y, yMax);
                if (step.Value <= 0) break; // equal start and end (or no positive step): the single point xStart
            }

           if(showRegressionData && reg.getXValues() != null && reg.getYValues() != null) {
                double[] xRegData = reg.getXValues();
                double[] yRegData = reg.getYValues();
                pointsPlotData = new DataSet[1];
                pointsPlotData[0] = new DataSet(xRegData, yRegData,  "",false,false,TemplateColors.TELVOTRO_RED);
                addData(pointsPlotData);
           }
            regressionLinePlotData = new DataSet(xValues.ToArray(), yValues.ToArray(), reg+"",true, false,System.Drawing.Color.Black, DashStyle.Solid);
            addData(regressionLinePlotData);
           var horizontalAreaSize = xEnd - xStart;
            DefaultZoomLevel = new ZoomSetting(xStart - horizontalAreaSize * 0.1, xEnd + horizontalAreaSize * 0.1, 0, yMax * 1.1);
            resetAxis();
        }

        public void selectDataPoint(double x, double y) {
            clear();
            addData(new DataSet(new double[,] { { x }, { y } }, "", false, false, TemplateColors.TELVOTRO_TURQOISE));
          
            addData(regressionLinePlotData);
            addData(pointsPlotData);
            repaintMe();
        }

        public string Title { set { setTitle(value); } }
        public string XLabel { set { setXLabel(value); } }
        public string YLabel { set { setYLabel(value); } }
    }
}
